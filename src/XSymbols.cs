/*
 * Shows text as a row of fixed slots, one character per box. Setting Text rebuilds the per-slot
 * strings, which DrawGUI then paints left to right.
 */
using UnityEngine;
using System;
using System.Globalization;

public class XSymbols : XGUIComponent {
	public int symbols;
	
	private string[] cachedText;
	
	public override string Text { 
		get { return base.Text; }
		set {
			base.Text = value;
			// The slot count comes from symbols, not from the text length: with symbols 4 and text
			// "12" the slots are "1", "2", "", "", and any extra characters are dropped.
			cachedText = new string[this.symbols];
			for(int i=0; i<this.cachedText.Length; i++)
				cachedText[i] = (i >= base.Text.Length ? String.Empty : base.Text[i].ToString(CultureInfo.InvariantCulture));
		}
	}
	public override void DrawGUI() {
		if (!this || !enabled || !this.gameObject.activeInHierarchy) return;
		
		base.DrawGUI();
		// Boxes are painted only during Repaint; every other event stops after the base call.
		if(Event.current.type != EventType.Repaint) return;
		
		Rect r = this.GetPosition();
		for(int i=0; i<this.cachedText.Length; i++) {
			GUI.Box(r,this.cachedText[i],this.style);
			// Each slot moves right by the component's width, so the boxes sit side by side.
			r.x += this.width;
		}
	}
}
