/*
 * Wave kinds with explicit numbers; Normal is zero and the value one is skipped.
 */
using UnityEngine;

public enum WaveType{
	Normal,
	InstantFleeing = 2,
	InstantMoveWhenSeenByPlayerShip = 3,
	Retreat = 4
}
