/*
 * Two civilian states; Default is zero and so the value a new field holds.
 */
using UnityEngine;

public enum Civ_State{
	Default,
	Boarded
}
