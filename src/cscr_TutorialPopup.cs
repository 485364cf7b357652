using UnityEngine;

// Tutorial popup, with will draw the tutorial message's on top of the screen
public class cscr_TutorialPopup : MonoBehaviour
{
	private bool bool_GoneOnClick;   // Indicates if it should be hidden once clicked

	private void Update()
	{
		// While paused, clicks do not close popups.
		if (cscr_Flags.Paused)
		{
			return;
		}

		// Left mouse pressed, should get removed
		if (Input.GetMouseButtonDown(0) && bool_GoneOnClick)
		{
			// Cancels the timed removal so the click does not report the same popup twice.
			this.CancelInvoke("RemovePopup");
			this.RemovePopup(); 
		}
	}

	// <summary>
	// Pops up a tutorial popup
	// </summary>
	// <param name="vec2_position">The position to place the popup (centered at this position on-screen)</param>
	// <param name="t2d_image">Image containing the tutorial text</param>
	// <param name="flt_duration">Duration of the popup is alive (0 > will live forever)</param>
	// <param name="bool_disappearonclick">Determines whether the popup will go away when clicked</param>
	public void Popup(Vector2 vec2_position, Texture2D t2d_image, float flt_duration, bool bool_disappearonclick)
	{
		// The z value -4 keeps the popup in front of the other GUI layers.
		transform.localPosition = new Vector3(vec2_position.x, vec2_position.y, -4);
		XBox box = GetComponent<XBox>();
		box.UpdateZOrder();
        box.width = t2d_image.width;
        box.height = t2d_image.height;
		box.style.normal.background = t2d_image;

		bool_GoneOnClick = bool_disappearonclick;
		// Only needs to remove itself when the duration has to expire
		if (flt_duration > 0)
		{
			this.Invoke("RemovePopup", flt_duration);
		}
	}

	// Aimed method, which is called when the popup lifetime has expired.
	void RemovePopup()
	{
		// Click-away popups report as clicks even when their time runs out, which moves the
		// tutorial forward.
		SendMessageUpwards(bool_GoneOnClick ? "ClickEventWindow" : "WaitEventWindow");
		Destroy(gameObject);
	}
}
