// SKELETON: compile shell, to be replaced by the real implementation.
public class XLabel : XGUIComponent { }
