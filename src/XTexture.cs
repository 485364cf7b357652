/*
 * Draws a texture, or acts as a clickable toggle when bool_checkbox is set. Unchecked, it is a
 * blank button; checked, it shows the texture as a button. Each click flips the state and sends
 * the message named in Click upward with the new value. SetCheckbox and GetCheckbox write and read
 * that state without sending any message.
 */
using UnityEngine;

public class XTexture : XGUIComponent {
	public Texture texture;
	public ScaleMode scaleMode;
	public bool alphaBlend = true;
	public float imageAspect;
	public string Click;
	public bool bool_checkbox;
	private bool bool_checkbox_enabled = false;
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy)
			return;
		
		base.DrawGUI();
		
		Event ev = Event.current;
		// Only repaint and mouse events go on, because the buttons must see clicks as well as
		// draw.
		if (ev.type != EventType.Repaint && !ev.isMouse)
			return;
		
		if (!texture) {
			Debug.LogWarning("Can't draw texture when texture equals null",this);
			return;
		}
		bool clicked = false;
		// The checked state takes priority: the texture is drawn as a borderless button even when
		// bool_checkbox is false.
		if (bool_checkbox_enabled) {
			clicked = GUI.Button(GetPosition(),texture, new GUIStyle());
		}   else {
			if (!bool_checkbox) {
				GUI.DrawTexture(GetPosition(),texture,scaleMode,alphaBlend,imageAspect);
			}   else {
				// An unchecked checkbox shows an empty, borderless button that still catches
				// clicks.
				clicked = GUI.Button(GetPosition(),new Texture(), new GUIStyle());
			}
		}
		if(clicked) {
			bool_checkbox_enabled = !bool_checkbox_enabled;
			// DontRequireReceiver lets the click pass even when nothing above handles the message.
			SendMessageUpwards(Click,bool_checkbox_enabled,SendMessageOptions.DontRequireReceiver);
		}
	}
	public void SetCheckbox(bool state) {
		this.bool_checkbox_enabled = state;
	}
	public bool GetCheckbox() {
		return this.bool_checkbox_enabled;
	}
}
