using UnityEngine;

public class cscr_TurnOnOffSpace : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Hidden on start; Space toggles it and needs a Renderer on the same object.
		GetComponent<Renderer>().enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetKeyDown(KeyCode.Space) )
			GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
	}
}
