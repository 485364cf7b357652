/*
 * A missile projectile whose frame update skips all base projectile behaviour while the game is
 * paused.
 */
using UnityEngine;

public class cscr_Projectile_Missile : cscr_Projectile {

	public float flt_maxFlightDeviation = 2f;
	public float flt_curveDistance = 10f;

	public bool bool_hideGizmos;

	private Vector3 vct3_flightDeviation;

	protected override void Update()
	{
		if(cscr_Flags.Paused)
			return;

		base.Update ();
	}
}
