using UnityEngine;

/// <summary>
/// A box in its style with its Text, and the Image fitted inside. Disabling it hides it.
/// </summary>
public class XBox : XGUIComponent {
	public Texture Image;
	
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy)
			return;
		
		base.DrawGUI();
		
		Rect rect = GetPosition();
		GUI.Box(rect, Text, style);
		if (Image)
			GUI.DrawTexture(rect, Image, ScaleMode.ScaleToFit);
	}
}
