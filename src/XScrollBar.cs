// SKELETON: compile shell, to be replaced by the real implementation.
namespace XGUI { }
public class XScrollBar : XGUIComponent { }
