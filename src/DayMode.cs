/*
 * Three lighting modes, numbered zero to two in declaration order.
 */
using UnityEngine;

public enum DayMode{
	LIGHT,
	DUSK,
	NIGHT,
}
