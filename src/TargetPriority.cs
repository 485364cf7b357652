/*
 * Five target-choice rules; ClosestToTarget is zero and so the default.
 */
using UnityEngine;

public enum TargetPriority{
	ClosestToTarget,
	LoopTargets,
	LowestHP,
	LowestHPPercent,
	ClosestToMe
}
