/*
 * Steps the global time scale up by one on Space release and down by one on Backspace release.
 */
using UnityEngine;

public class cscr_SpaceSpeedup : MonoBehaviour {

	void Update () {
		if( Input.GetKeyUp(KeyCode.Space) )
			Time.timeScale++;
		
		if( Input.GetKeyUp(KeyCode.Backspace) )
			Time.timeScale--;
	}
}
