/*
 * Seven enemy states with default numbering; Attacking is zero and so a field's default.
 */
using UnityEngine;

public enum EnemyState{
	Attacking,
	Docking,
	Docked,
	Fleeing,
	Hide,
	Idle,
	Retreating
}
