/*
 * Gives every child mesh a material picked at random from the array; the integer Random.Range
 * excludes its upper bound, so every index is valid.
 */
using UnityEngine;

public class cscr_Containers : MonoBehaviour {
	
	public Material[] mat_containers;

	void Awake() {

		foreach (MeshRenderer mshr in GetComponentsInChildren<MeshRenderer>()) {
		
			mshr.material = mat_containers[ Random.Range(0,mat_containers.Length) ];
			
		}
		
	}
}
