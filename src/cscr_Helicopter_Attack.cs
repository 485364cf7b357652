/*
 * Drives an armed helicopter that waits on its helipad until the helipad's targeter offers a
 * target, takes off, cruises toward it and fires projectiles until its ammunition runs out, then
 * flies home and refills. Idle is the long-running coroutine started on enable. Each frame of its
 * attack loop starts Attack, and bool_isAttacking lets only one shot cycle run at a time, paced by
 * flt_timeToNextShot. Projectiles are reused through stk_projectilePool by GetProjectile and
 * ReturnProjectile, which projectiles call back through IProjectilePool. The pool exists only
 * after Start finishes; before that, returned projectiles are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class cscr_Helicopter_Attack : cscr_Helicopter, IProjectilePool
{
	public Transform[] trf_muzzles;
	public int int_ammo = 24;
	/// <summary>
	/// Shots per minute. The delay between shots is 60 / flt_firerate, so 730 gives about 0.082 s.
	/// </summary>
	public float flt_firerate = 730f;
	public bool bool_usePrediction = true;
	/// <summary>
	/// Angle in degrees between the horizontal and the line from cruise altitude down to the
	/// target. It sets flt_minimumAttackDistance, the stand-off radius used when cruising to a
	/// target.
	/// </summary>
	public float flt_attackAngle = 45f;
	public float flt_maximumAttackDistance = 90f;

	public cscr_Projectile pt_projectile;
	public AudioClip ac_firingSound;

	private int int_activeMuzzle;
	/// <summary>
	/// Countdown shared by Awake and Attack. Attack waits it out before firing and then counts it
	/// down frame by frame after each shot.
	/// </summary>
	private float flt_timeToNextShot;
	private int int_currentAmmo;
	private float flt_minimumAttackDistance;

	private Stack<cscr_Projectile> stk_projectilePool;

	/// <summary>
	/// Read live from the targeter on every access, so two uses in a row can see different targets
	/// if the preferred target is updated in between.
	/// </summary>
	private cscr_AIUnit ai_target
	{
	    get { return thp_helipad.targeter.CurrentTarget; }
	}

	/// <summary>
	/// Set while an Attack coroutine is running. Extra Attack calls made each frame by Idle exit at
	/// once instead of firing in parallel.
	/// </summary>
	private bool bool_isAttacking;


	/// <summary>
	/// Projectiles multiply their own status effect by this value.
	/// </summary>
	public cscr_StatusEffect se_BonusStatusEffect
	{
	    get { return cscr_StatusEffect.One; }
	}

	/// <summary>
	/// The getter has a side effect: it refreshes the targeter's preferred target before checking
	/// it. It compares the configured int_ammo, not the current count.
	/// </summary>
	protected override bool stopEngines
	{
		get
		{
			thp_helipad.targeter.UpdatePreferredTarget();
			return int_ammo == 0 || thp_helipad.targeter.CurrentTarget == null;
		}
	}

	public override float extraRestockTime
	{
		get { return 0f; }
	}

	protected override void Awake()
	{
		base.Awake();

		// The first shot after spawning waits one full fire interval.
		flt_timeToNextShot = 60f / flt_firerate;
		int_currentAmmo = int_ammo;

		CalculateMinAttackDistance();

		// If a required reference is missing, the component disables itself instead of running
		// without it.
		if (trf_muzzles == null)
		{
			Debug.LogError("muzzles not defined for: " + name, gameObject);
			enabled = false;
			return;
		}
		if (!pt_projectile)
		{
			Debug.LogError("projectile not defined for: " + name, gameObject);
			enabled = false;
			return;
		}

		if (!ac_firingSound)
			Debug.Log("firingSound not defined for: " + name, gameObject);
	}

	protected override IEnumerator Start()
	{
		yield return StartCoroutine(base.Start());

		//Pool inialization
		var firstProjectile = GetProjectile(_transform.position, _transform.rotation, false);
	    // The first projectile is created before the pool exists, with fire=false so it is not
	    // launched. It is then pushed into the new pool as a pre-warmed instance. The capacity is
	    // only an initial size hint, because Stack grows on Push. For example, a fire rate of 730
	    // and a lifetime of 3 give ceil(0.082 × 4) = 1.
	    stk_projectilePool = new Stack<cscr_Projectile>(Mathf.CeilToInt(60f / flt_firerate * (firstProjectile.flt_lifetime + 1f)));
		ReturnProjectile(firstProjectile);
	}

	private void OnValidate()
	{
		CalculateMinAttackDistance();
	}

	private void OnEnable()
	{
		StartCoroutine(Idle());
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (stk_projectilePool == null)
			return;

		// Only projectiles still sitting in the pool are destroyed here.
		foreach (var projectile in stk_projectilePool)
		{
			if(projectile)
				Destroy(projectile.gameObject);
		}
	}

	public IEnumerator Idle()
	{
	    if (hpm_mode == HelicopterMode.Landed)
			mtr_mainRotor.enabled = false;

		// Waits until a helipad is assigned, because the targeter is reached through it.
		while (!thp_helipad)
			yield return null;

		while (true)
		{
            if (hpm_mode != HelicopterMode.Landed)
                GridObject.Mover.Stop();

			GridObject.Mover.CanMove = true;

		    yield return null;

			//Wait until target is assigned
			float startTime = Time.time;
			bool bool_timedOut = false;
			while (true)
			{
				// While landed, the no-target timer is reset every frame, so a timeout can only
				// happen once airborne.
				if(hpm_mode == HelicopterMode.Landed)
					startTime = Time.time;

				timeWithoutTarget = (Time.time - startTime);
				if (timeWithoutTarget >= noTargetTime)
				{
					bool_timedOut = true;
					break;
				}

				if (cscr_Flags.Paused)
				{
					yield return null;
					continue;
				}

				thp_helipad.targeter.UpdatePreferredTarget();

				// With no target, the search is retried every flt_targetSearchInterval seconds
				// instead of every frame.
				if (!ai_target)
				    yield return new WaitForSeconds(flt_targetSearchInterval);
				else
				    break;
			}

			// A timeout skips the attack and falls through to the recall below.
			if (!bool_timedOut)
			{
				//Take off
				if (hpm_mode == HelicopterMode.Landed)
					yield return StartCoroutine(TakeOff());

			    thp_helipad.targeter.UpdatePreferredTarget();

				// Loops while ammo remains and the target is alive. It can exit for three reasons:
				// ammo runs out, the target dies, or the target becomes invalid.
				while (int_currentAmmo > 0 &&
	                ai_target && ai_target.CurrentHealth > 0f)
				{
	                //Target can become invalid during movement, forcing move to fail and search for a new target.
	                if (!ai_target || ai_target.IsDestroyed || ai_target.IsAboutToDie
	                    || ai_target.es_state == EnemyState.Docked || ai_target.AssaultBoarding || ai_target.RubberboatBoarding)
	                {
	                    break;
	                }
	                // Not awaited, so firing runs alongside the approach. The bool_isAttacking
	                // guard keeps repeated starts from stacking.
	                StartCoroutine(Attack(ai_target));
	                if (!ai_target)
	                    break;

				    // A new CruiseTo starts only when not already cruising, so the move is not
				    // restarted every frame.
				    if (hpm_mode != HelicopterMode.Cruise)
				    {
	                    StartCoroutine(CruiseTo(ai_target.GridObject,
	                        new cscr_GridObjectRadius(flt_minimumAttackDistance), -1f));
				    }
				    yield return null;
				}

				//Return once out of ammo
				if (!ai_target)
	                continue;

				// With ammo left, the target died or became invalid, so the helicopter searches
				// again from the air instead of going home. The same happens when the target was
				// lost, checked just above. Only an empty magazine or a timeout reaches the
				// recall.
				if (int_currentAmmo > 0)
	                continue;
			}

			// Forcing Airborne makes the next stop skip the slow-down.
			hpm_mode = HelicopterMode.Airborne;//Skip the part where we deaccelerate.
            GridObject.Mover.Stop();

			yield return StartCoroutine(Recall());

			//Refill for next mission
			int_currentAmmo = int_ammo;
		}
	}

	/// <summary>
	/// Runs one shot cycle: wait out the remaining delay, fire if in range and loaded, then count
	/// down a full interval before releasing bool_isAttacking.
	/// </summary>
	public IEnumerator Attack(cscr_AIUnit target)
	{
		// While the game is paused, the cycle does not start.
		while (cscr_Flags.Paused)
			yield return null;

		if (bool_isAttacking)
			yield break;

		if (target == null || target.CurrentHealth <= 0f)
			yield break;

		bool_isAttacking = true;

		if (flt_timeToNextShot > 0f)
		    yield return new WaitForSeconds(flt_timeToNextShot);

		// Range is checked on the flattened 2D positions, so altitude does not count toward
		// flt_maximumAttackDistance.
		if (target &&
            cscr_Util.WithinRange(UnityExtensions.ToFlat2D(target._transform.position), UnityExtensions.ToFlat2D(_transform.position), flt_maximumAttackDistance))
		{
			if (int_currentAmmo > 0)
			{
				int_currentAmmo--;

				var muzzle = trf_muzzles[int_activeMuzzle];
				// With prediction on, the aim point comes from cscr_Turret_Fire using the
				// projectile's stats. Otherwise the shot aims at the target's current position.
				Vector3 aimPosition = bool_usePrediction ? cscr_Turret_Fire.CalculatePredictedAimPosition(target, muzzle, pt_projectile) : target._transform.position;
				cscr_Projectile projectileInstance = GetProjectile(muzzle.position, Quaternion.LookRotation(aimPosition - muzzle.position));
				projectileInstance.Target = target.gameObject;

				if (ac_firingSound)
				{
					cscr_AudioManager.Instance.Play(ac_firingSound, projectileInstance._transform, true, 0.05f, true);
				}

				//Select next muzzle
				int_activeMuzzle++;
				// Muzzles fire in turn. With 2 muzzles the index goes 0, 1, 0, 1.
				if (int_activeMuzzle >= trf_muzzles.Length)
					int_activeMuzzle = 0;
			}

			// The interval is reset whenever the target was in range, even when out of ammo.
			flt_timeToNextShot = 60f / flt_firerate;
			thp_helipad.targeter.UpdatePreferredTarget();
		}


		// Counts down per frame and ignores pause, because Time.deltaTime is used directly.
		while (flt_timeToNextShot > 0f)
		{
			flt_timeToNextShot -= Time.deltaTime;
			yield return null;
		}

		bool_isAttacking = false;
	}

	/// <summary>
	/// Takes a pooled instance or creates a new one, places it, and links it to this helicopter so
	/// it comes back here.
	/// </summary>
	private cscr_Projectile GetProjectile(Vector3 position, Quaternion rotation, bool fire = true)
	{
		cscr_Projectile projectileInstance = null;
		// Pops until a live instance is found. Entries destroyed elsewhere compare equal to null
		// and are skipped.
		while (stk_projectilePool != null && stk_projectilePool.Count > 0)
		{
			var projectile = stk_projectilePool.Pop();
			projectileInstance = projectile;
			if (projectile != null)
				break;
		}

		if (projectileInstance == null)
		{
			projectileInstance = Instantiate(pt_projectile);
			projectileInstance.name = name + "_Projectile(Instantiated)";
		}

		projectileInstance.gameObject.SetActive(true);
		projectileInstance._transform.position = position;
		projectileInstance._transform.rotation = rotation;
		// Projectiles are parented to the helipad's objects container rather than to the
		// helicopter.
		projectileInstance.transform.parent = thp_helipad.objectsContainer;
		projectileInstance.ObjectsContainer = thp_helipad.objectsContainer;
		projectileInstance.Origin = _transform;
		projectileInstance.ipp_firedBy = this;

		// FireProjectile resets lifetime and collision state; the pre-warm call in Start skips it.
		if (fire)
			projectileInstance.FireProjectile();

		return projectileInstance;
	}

	public void ReturnProjectile(cscr_Projectile projectile)
	{
		// Before Start has created the pool, returned projectiles are destroyed rather than kept.
		if (stk_projectilePool == null)
		{
			Destroy(projectile.gameObject);
			return;
		}

		stk_projectilePool.Push(projectile);
		projectile.gameObject.SetActive(false);
	}

	/// <summary>
	/// Copies weapon stats from the UpgradeTo object, then moves every projectile of this
	/// helicopter to the new projectile settings.
	/// </summary>
	public override void Upgrade()
	{
		base.Upgrade();
		var upgrade = UpgradeTo as cscr_Helicopter_Attack;
		if (!upgrade)
			return;

		int_ammo = upgrade.int_ammo;
		flt_firerate = upgrade.flt_firerate;
		flt_maximumAttackDistance = upgrade.flt_maximumAttackDistance;
		pt_projectile = upgrade.pt_projectile;

		//Update pooled projectiles
		foreach (var projectile in stk_projectilePool)
		{
			if(projectile)
				projectile.UpgradeTo(pt_projectile);
		}

		// Pooled projectiles are inactive, and FindObjectsOfType returns only active objects, so
		// they are handled in the loop above. This second pass covers the projectiles in flight
		// that this helicopter fired.
		var allProjectiles = FindObjectsOfType(typeof(cscr_Projectile)) as cscr_Projectile[];
		foreach (var projectile in allProjectiles)
		{
			var firedBy = projectile.ipp_firedBy as cscr_Helicopter_Attack;

			if (firedBy == null)
				continue;
			if (firedBy != this)
				continue;
			if(projectile)
				projectile.UpgradeTo(pt_projectile);
		}


		//Upgrade successfully completed
		UpgradeTo = UpgradeTo.UpgradeTo;
	}

	private void CalculateMinAttackDistance()
	{
		// Horizontal distance at which the target is seen at flt_attackAngle from cruise altitude.
		// For example, an altitude of 20 at 45° gives 20 / tan 45° = 20.
		flt_minimumAttackDistance = flt_cruiseAltitude / Mathf.Tan(flt_attackAngle * Mathf.Deg2Rad);
	}
}
