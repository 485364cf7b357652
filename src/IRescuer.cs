/*
 * Contract for a rescuer with a pirate capacity whose pickup, unloading and movement steps run as
 * coroutines.
 */
using System;
using System.Collections;

public interface IRescuer {
	int MaxPirates { get; }
	IEnumerator TakePirates(cscr_Pirate[] pirates, Action<bool> destroyPirates);
	/// <summary>
	/// Fade time defaults to one, and the result callback may be omitted.
	/// </summary>
	IEnumerator TakePirate(cscr_Pirate pirate, float fadeTime = 1f, Action<bool, cscr_Pirate> destroyPirate = null);
	IEnumerator Unload();
	IEnumerator MoveToNextCastaway(cscr_Wreck wreck);
	void FreeWreck();
}
