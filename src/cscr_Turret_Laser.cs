/*
 * A turret with three behaviours chosen by ltm_mode. In Laser mode it draws a two-point beam from
 * the active muzzle and applies se_statusEffect to whatever it hits at timed intervals. Water and
 * EMP modes fire pooled projectiles through the inherited FireProjectile, which also handles the
 * reload. Water fires even while the turret is still turning. Any other mode value throws.
 * DoUpgrade copies the effect and the mode, and takes the new line renderer only in Laser mode.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public sealed class cscr_Turret_Laser : cscr_Turret_Fire
{
	#region Editor Variables
	
	public LaserTurretMode ltm_mode;												//The mode of the laser turret (for status effect type mapping)
	public LineRenderer lr_lineRenderer;											//LineRenderer for Laser
	public cscr_StatusEffect se_statusEffect;										//StatusEffect object with desired effect.
	
	#endregion
	
	#region Private Variables

	/// <summary>
	/// Time spent beaming since the status effect was last applied; it resets to zero on each
	/// application.
	/// </summary>
	private float currentTimeWaiting;

	#endregion
	
	#region Methods
	
	protected override void Awake()
	{
		base.Awake();
		
		if(trf_base == null)
		{
			Debug.LogError("base not defined for: " + name, gameObject);
			enabled = false;
			return;
		}
		if(trf_muzzles == null)
		{
			Debug.LogError("muzzles not defined for: " + name, gameObject);
			enabled = false;
			return;
		}
		if(ac_firingSound == null)
		{
			Debug.Log("firingSound not defined for: " + name, gameObject);
		}
		// The beam starts hidden by giving the line zero vertices.
		if(ltm_mode == LaserTurretMode.Laser)
			lr_lineRenderer.SetVertexCount(0);
	}
	
	protected override void Update()
	{
		if(!this)
			return;

		if(cscr_Flags.Paused)
			return;

		base.Update();

		if(ltm_mode == LaserTurretMode.Laser)
		{
			if(target && !IsTurning)
				FireLaser(target);
			else
			{
				// With no target, or while the turret is still turning, the beam is hidden and the
				// firing sound is stopped.
				lr_lineRenderer.SetVertexCount(0);
				if(ac_firingSound)
					cscr_AudioManager.Instance.Stop(_transform);
			}
		}
		else if(ltm_mode == LaserTurretMode.Water)
		{
			// Unlike EMP, Water does not wait for IsTurning to clear.
			if(!bool_recharging && target)
			{
				FireProjectile();
			}
		}
		else if(ltm_mode == LaserTurretMode.EMP)
		{
			if(!bool_recharging && target && !IsTurning)
			{
				FireProjectile();
			}
		}
		else
			throw new System.ArgumentOutOfRangeException();
	}

	protected override void DoUpgrade(cscr_Equipment upgradeTo)
	{
		base.DoUpgrade(upgradeTo);

		var laserTurret = upgradeTo as cscr_Turret_Laser;

		if(!laserTurret)
			return;

		se_statusEffect = laserTurret.se_statusEffect;
		ltm_mode = laserTurret.ltm_mode;

		// In the other modes the current line renderer is kept.
		if(ltm_mode == LaserTurretMode.Laser)
			lr_lineRenderer = laserTurret.lr_lineRenderer;
	}

	private void FireLaser(cscr_AIUnit target)
	{
		//Check for any colliders that might be in front instead of the target
		RaycastHit rayHit;
		// Only colliders on layer 14 can block or receive the beam, up to 1000 units away.
		int mask = 1 << 14;
		if(Physics.Raycast(trf_muzzles[int_activeMuzzle].position, target._transform.position - trf_muzzles[int_activeMuzzle].position
		                   , out rayHit, 1000, mask))
		{
			// The blocking object replaces the target. If it has no cscr_AIUnit, target becomes
			// null and the effect step below is skipped.
			if(rayHit.collider.gameObject != target.gameObject)
				target = rayHit.collider.GetComponent<cscr_AIUnit>();
		}

		Transform muzzle = trf_muzzles[int_activeMuzzle];
		lr_lineRenderer.SetVertexCount(2);
		lr_lineRenderer.SetPosition(0, muzzle.position);
		// The beam ends at the ray hit point, or at the target itself when nothing on the mask was
		// hit.
		lr_lineRenderer.SetPosition(1,
		                            rayHit.collider == null ?
		                            target._transform.position : rayHit.point);
		
		//Set-Up Laser
		currentTimeWaiting += Time.deltaTime;
		// The timer counts up even while the target is null. With a Slow_Duration of 0.5 at 60
		// frames per second, the effect fires about every 31 frames.
		if(target && currentTimeWaiting > se_statusEffect.Slow_Duration)
		{
			currentTimeWaiting = 0;
			se_statusEffect.ApplyStatusEffect(target, target._transform.position);

			//Update preferred target
			targeter.UpdatePreferredTarget(false);
		}
		
		//Firing-Sound
		if(ac_firingSound && !cscr_AudioManager.Instance.IsPlaying(_transform))
			cscr_AudioManager.Instance.Play(ac_firingSound, _transform, true, firingVolume, true, 0.5f, 400);
		
		//Update active wheel index
		int_activeMuzzle = (int_activeMuzzle + 1) % trf_muzzles.Length;
	}
	
	#endregion
}
