/*
 * A movement marker that hides itself in Start and ignores Enable until then. disabledByCode
 * records whether code last hid it, and PlayerUnit.Select checks it before showing the marker.
 */
using UnityEngine;

public class cscr_Waypoint : MonoBehaviour {
	public bool disabledByCode;
	bool initialized;
	public IMover Mover {
		get; set;
	}

	void Awake () {

	}

	void Start() {
		initialized = true;
		Disable();
	}
	
	public void Enable(Vector3 position) {
		if (!initialized) return;
		transform.position = position;
		gameObject.SetActive(true);
		disabledByCode = false;
	}

	public void Disable() {
		gameObject.SetActive(false);
		disabledByCode = true;
	}
}
