/*
 * Bit-flag set of the three axes; None is zero and values combine with OR.
 */
using System;

[Flags]
public enum Axis {
	None = 0,
	X = 1,
	Y = 2,
	Z = 4,
}
