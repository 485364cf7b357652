/*
 * Shrinks this object to 1% scale while the Ship's z position lies outside MapStart..MapEnd, and
 * restores full scale while it is inside.
 */
using UnityEngine;

public class cscr_ShipOffMap : MonoBehaviour {
	
	public GameObject Ship;
	public float  ShipPos;
	public float  MapStart= -235;
	public float  MapEnd= 285;
	
	Vector3 ShipSmall = new Vector3(0.01f,0.01f,0.01f);
	Vector3 ShipLarge = new Vector3(1f,1f,1f);

	// Update is called once per frame
	void Update () {
		
	
	ShipPos = Ship.transform.position.z;
		
		
		if(ShipPos < MapStart || ShipPos >MapEnd)
		{
			transform.localScale = ShipSmall;
			
		}
		else if(ShipPos >= MapStart || ShipPos < MapEnd ){
			transform.localScale = ShipLarge;
		}
			
	
	}
}
