/*
 * A projectile that spawns a Detonator blast every flt_rechargeTime seconds while it is unpaused
 * and has not collided. Each blast is moved onto the projectile's position every frame until that
 * blast is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class cscr_Projectile_EMP : cscr_Projectile
{

	public Detonator dtn_travelExplosion;

	public float flt_rechargeTime = 0.5f;

	private List<Detonator> travelExplosions = new List<Detonator>();
	
	private bool bool_recharging = false;
	private float flt_timeToNextExplosion;


	
	protected override void Update()
	{
		if(cscr_Flags.Paused)
			return;
		
		base.Update ();


		// The list is walked backwards so that RemoveAt does not skip the next entry.
		for(int i = travelExplosions.Count - 1; i >= 0; i--)
		{
			// Unity's bool test on a Detonator is false once the object is destroyed, so finished
			// blasts drop out here.
			if(travelExplosions[i])
				travelExplosions[i].transform.position = _transform.position;
			else
				travelExplosions.RemoveAt(i);
		}



		// Blasts that already exist keep following the projectile after a collision, because the
		// loop above runs first; only new spawns stop.
		if(bool_collided)
			return;

		if(bool_recharging)
		{
			flt_timeToNextExplosion -= Time.deltaTime;
			if(flt_timeToNextExplosion <= 0)
			{
				bool_recharging = false;
			}
		}

		// The first frame spawns a blast at once, because bool_recharging starts false; each blast
		// starts the wait for the next one.
		if(!bool_recharging)
		{
			bool_recharging = true;
			// Uses += so that overshoot carries over: at -0.02 with a 0.5 recharge, the next wait
			// is 0.48.
			flt_timeToNextExplosion += flt_rechargeTime;
			if(dtn_travelExplosion)
			{
				Detonator travelExplosion = Instantiate(dtn_travelExplosion) as Detonator;
				travelExplosion.name = "EMP_Heatwave_travel_Explosion";
				travelExplosions.Add(travelExplosion);
				// Blasts are parented beside the projectile rather than under it, so the loop
				// above has to copy the position.
				travelExplosion.transform.parent = _transform.parent;
				travelExplosion.Explode();
			}
		}
	}
}
