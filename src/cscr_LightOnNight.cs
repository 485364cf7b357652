/*
 * Turns on this object's Light at start when the armory's day mode is night.
 */
using UnityEngine;

public class cscr_LightOnNight : MonoBehaviour
{
	// Use this for initialization
	void Start () 
    {
        if (cscr_Armory.Instance.dayMode == DayMode.NIGHT)
            this.GetComponent<Light>().enabled = true;
	}
}
