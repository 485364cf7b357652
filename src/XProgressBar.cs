using UnityEngine;

/// <summary>
/// A bar filled from the left to progress (0..1) of its width in its style, with its Text over
/// the whole rect: progress 0.45 on a 200 wide bar fills 90 pixels.
/// </summary>
public class XProgressBar : XGUIComponent {
	public float progress;
	public GUIStyle textStyle = new GUIStyle();
	
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy)
			return;
		
		base.DrawGUI();
		
		Rect rect = GetPosition();
		GUI.Box(new Rect(rect.x, rect.y, rect.width * Mathf.Clamp01(progress), rect.height), string.Empty, style);
		GUI.Label(rect, Text, textStyle);
	}
}
