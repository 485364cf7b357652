/*
 * Returns the root of the given object's hierarchy, or the object itself when it has no parent.
 */
using UnityEngine;

public class cscr_Selection : MonoBehaviour {

	public GameObject GetHighestParent(GameObject child) {
		GameObject parent = child;
		while (parent.transform.parent != null) {
			parent = parent.transform.parent.gameObject;
		}
		return parent;
	}
}
