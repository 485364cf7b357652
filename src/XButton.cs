using UnityEngine;

/// <summary>
/// A button with its Text in its style. A click sends str_message upwards, with str_argument as
/// the argument when it is set: str_message "Slider_Buttons" and str_argument "Quality_-1" call
/// Slider_Buttons("Quality_-1") on a parent. A disabled button is not drawn and takes no clicks.
/// </summary>
public class XButton : XGUIComponent {
	public string str_message;
	public string str_argument;
	
	/// <summary>
	/// Mouse events must get through as well as Repaint, because GUI.Button only reports a click
	/// while it handles the mouse event.
	/// </summary>
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy)
			return;
		
		base.DrawGUI();
		
		if (GUI.Button(GetPosition(), Text, style)) {
			SendMessageUpwards(str_message, string.IsNullOrEmpty(str_argument) ? null : str_argument, SendMessageOptions.DontRequireReceiver);
		}
	}
}
