// SKELETON: compile shell, to be replaced by the real implementation.
public class XSlider : XGUIComponent { public float flt_Slider; public int segments; }
