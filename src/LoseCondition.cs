/*
 * Eight loss conditions numbered from zero; None is six, not the default value.
 */
using UnityEngine;

public enum LoseCondition {
	Boarded,
	Captured,
	InRange,
	EnemyRetreated,
	MotherShipRetreated,
	TargetRetreated,
	None,
	RetreatedOrCaptured
}
