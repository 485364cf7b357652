using UnityEngine;

public class cscr_HeliRotorScript : MonoBehaviour {
	
	public GameObject TopRotor;
	public GameObject RearRotor;
	
	public float RotSpeed = 3500;
	
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Top rotor turns on local Z and rear rotor on local X, both at RotSpeed degrees per
		// second.
		TopRotor.transform.Rotate(0,0,+RotSpeed*Time.deltaTime);
		RearRotor.transform.Rotate(+RotSpeed*Time.deltaTime,0,0);
		
	
	}
}
