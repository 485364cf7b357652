using UnityEngine;

/// <summary>
/// Shows its Text in its style.
/// </summary>
public class XLabel : XGUIComponent {
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy)
			return;
		
		base.DrawGUI();
		
		GUI.Label(GetPosition(), Text, style);
	}
}
