/*
 * Flashes the attached light by switching its intensity between 0 and 1 every second for as long
 * as the object is active.
 */
using UnityEngine;
using System.Collections;

public class cscr_Beacon : MonoBehaviour {

	Light beaconLight;
	
	float durationBeacon = 1.0f;
	
	// Use this for initialization
	void Start () {
		
	
		beaconLight = GetComponent<Light>();
		beaconLight.intensity = 0;
		StartCoroutine(Beacon());
	}
	
	public IEnumerator Beacon() {
		while (true) {
			beaconLight.intensity = 1-beaconLight.intensity;
			yield return new WaitForSeconds(durationBeacon);
		}
	}
	
}
