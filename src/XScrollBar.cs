using UnityEngine;

namespace XGUI { }

/// <summary>
/// A scroll area: the mouse wheel over it moves its child components up and down by flt_scroll
/// pixels, from the top of the area down to where the lowest child ends at its bottom. Children
/// are not clipped.
/// </summary>
public class XScrollBar : XGUIComponent {
	public float flt_scroll;
	public float flt_scrollSpeed = 300f;
	
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy)
			return;
		
		base.DrawGUI();
		
		Rect rect = GetPosition();
		// The wheel is read once a frame, on Repaint.
		if (Event.current.type == EventType.Repaint) {
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0 && rect.Contains(Event.current.mousePosition)) {
				float bottom = rect.yMax;
				foreach (XGUIComponent child in GetComponentsInChildren<XGUIComponent>())
					if (child != this)
						bottom = Mathf.Max(bottom, child.GetPosition().yMax);
				// Wheel up (positive) scrolls back towards the top.
				flt_scroll = Mathf.Clamp(flt_scroll - wheel * flt_scrollSpeed, 0f, flt_scroll + bottom - rect.yMax);
			}
		}
		GUI.Box(rect, Text, style);
	}
	
	protected override Rect ChildArea() {
		Rect rect = GetPosition();
		rect.y -= flt_scroll;
		return rect;
	}
}
