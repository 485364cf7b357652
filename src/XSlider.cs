using UnityEngine;

/// <summary>
/// A horizontal slider holding flt_Slider in 0..1. Pressing inside it and dragging moves the
/// value to the mouse. With segments above 1 the value snaps to steps of 1/segments: segments 6
/// gives the seven positions 0, 1/6 .. 1, and a drag to 0.4 of the width gives 2/6.
/// </summary>
public class XSlider : XGUIComponent {
	public float flt_Slider;
	public int segments;
	public GUIStyle thumbStyle = new GUIStyle();
	
	private bool bool_dragging = false;
	
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy)
			return;
		
		base.DrawGUI();
		
		Rect rect = GetPosition();
		Event ev = Event.current;
		switch (ev.type) {
			case EventType.MouseDown:
				bool_dragging = ev.button == 0 && rect.Contains(ev.mousePosition);
				if (bool_dragging)
					SetFromMouse(rect, ev.mousePosition.x);
				break;
			case EventType.MouseDrag:
				if (bool_dragging)
					SetFromMouse(rect, ev.mousePosition.x);
				break;
			case EventType.MouseUp:
				if (bool_dragging)
					SetFromMouse(rect, ev.mousePosition.x);
				bool_dragging = false;
				break;
			case EventType.Repaint:
				GUI.Box(rect, Text, style);
				// The thumb is a square of the slider's height centred on the value.
				GUI.Box(new Rect(rect.x + flt_Slider * rect.width - rect.height / 2f, rect.y, rect.height, rect.height), string.Empty, thumbStyle);
				break;
		}
	}
	
	private void SetFromMouse(Rect rect, float x) {
		float value = Mathf.Clamp01((x - rect.x) / rect.width);
		if (segments > 1)
			value = Mathf.Round(value * segments) / segments;
		flt_Slider = value;
	}
}
