/*
 * Win goals; Survive is set to five, so SurviveTimer is six and the rest follow up to
 * CapturePirateLeader at ten.
 */
using UnityEngine;

public enum WinCondition{
	Tutorial,
	ProtectTarget,
	Survive = 5,
	SurviveTimer,
	KillFleeingMotherShips,
	NoFleeingPirates,
	RescueAllDrownlings,
	CapturePirateLeader,
}
