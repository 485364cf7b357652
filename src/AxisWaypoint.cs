/*
 * Separate bit-flag type with the same values as Axis; None is zero and values combine with OR.
 */
using System;

[Flags]
public enum AxisWaypoint {
	None = 0,
	X = 1,
	Y = 2,
	Z = 4,
}
