using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cscr_Turret_Fire : cscr_Turret, IProjectilePool
{
	#region Editor Variables

	public Transform trf_base;																		//The base Transform of the turret.
	public Transform trf_head;																		//The head Transform of the turret.

	public float flt_baseTurnSpeed = 5f;															//The turn speed of the turret.
	public float flt_headTurnSpeed = 5f;															//The turn speed of the turret.

	public float flt_minHeadTilt = 285f;															//The minimum tilting range for the head object.
	public float flt_maxHeadTilt = 340f;															//The maximum tilting range for the head object.

	public bool bool_usePrediction = true;															//Wether the turret should predict the target's movements.

	public Transform[] trf_muzzles;																	//Transform of the muzzles.
	public cscr_Projectile pt_projectile;															//Prefab used for instantiating projectiles.
	public float flt_firerate = 730;																//The firerate of the turret. VALUE IN ROUNDS PER MINUTE.
	public AudioClip ac_firingSound;																//Clip to play while firing.
	public float firingVolume = 1;                                                                  //Volume of firing sound.
	public GameObject prefab_crosshair;																//Crosshair prefab

	#endregion

	#region Private Variables

	protected bool bool_recharging = true;															//Wether the turret is recharging.
	protected float flt_powerMulti;																	//Power modifier.
	protected int int_activeMuzzle;																//Index of the active muzzle (rotation).
	
	private float flt_timeToNextShot;                                                               //Time until next shot will be fired.

	//Head
	private Quaternion originalHeadRotation;                                                        //The original rotation of the head (clean 90/0/90 rotation (localspace)).
	private float originalHeadEulerX;                                                               //The original x-angle of the head.

	protected Stack<cscr_Projectile> stk_projectilePool;

	private GameObject gobj_crosshair;

	#endregion

	#region Properties

	protected cscr_AIUnit target
	{
		get
		{
			return targeter.CurrentTarget;
		}
	}

	private float BaseTurnSpeed
	{
		// The Searchlight addon scales turn speed; with no such addon the factor is 1.
		get { return flt_baseTurnSpeed * (ship.enabledAddon is cscr_Addon_Searchlight ? ((cscr_Addon_Searchlight)ship.enabledAddon).bonusTurretRotationSpeed : 1); }
	}

	private float HeadTurnSpeed
	{
		get { return flt_headTurnSpeed * (ship.enabledAddon is cscr_Addon_Searchlight ?((cscr_Addon_Searchlight)ship.enabledAddon).bonusTurretRotationSpeed : 1); }
	}

	protected float ShotsPerSec
	{
		// Rounds per minute to per second: 730 / 60 gives about 12.2 shots a second, scaled by the
		// Searchlight bonus.
		get { return flt_firerate / 60 * (ship && ship.enabledAddon is cscr_Addon_Searchlight ? ((cscr_Addon_Searchlight)ship.enabledAddon).bonusTurretFireSpeed : 1); }
	}
	
	public cscr_StatusEffect se_BonusStatusEffect
	{
		get { return ship && ship.enabledAddon is cscr_Addon_Searchlight ? ((cscr_Addon_Searchlight)ship.enabledAddon).bonusSAMultiplier : cscr_StatusEffect.One; }
	}

	protected bool IsTurning { get; private set; }

	#endregion

	#region Methods

	protected override void Awake()
	{
		//Set-Up head rotation
		if(trf_head)
			originalHeadRotation = trf_head.localRotation;
		// Read even with no head, when the default rotation gives 0.
		originalHeadEulerX = originalHeadRotation.eulerAngles.x;

		base.Awake();

		if(prefab_crosshair)
		{
			gobj_crosshair = Instantiate(prefab_crosshair) as GameObject;
			cscr_RotateObject rotateScript = gobj_crosshair.AddComponent<cscr_RotateObject> ();
			rotateScript.rotateAxis = Axis.Z;
			rotateScript.flt_speed = 1;
			rotateScript.flt_deviation = 0;
		}

		// The first shot waits a full interval, since bool_recharging also starts true.
		flt_timeToNextShot = 1 / ShotsPerSec;

		if(trf_base == null)
		{
			Debug.LogError("base not defined for: " + name, gameObject);
			enabled = false;
			return;
		}
		if(flt_minHeadTilt < 0)
		{
			Debug.LogWarning("Minimum head tilt should not be below 0", this);
			flt_minHeadTilt = 0;
		}
		if(flt_maxHeadTilt < 0)
		{
			Debug.LogWarning("Maximum head tilt should not be below 0", this);
			flt_maxHeadTilt = 0;
		}

		if(pt_projectile)
		{
			// Makes one projectile to read its lifetime, then sizes the pool for a second of fire
			// past it: 12.2 shots/s with lifetime 2 gives ceil(36.6) = 37.
			cscr_Projectile projectile = GetProjectile(_transform.position, _transform.rotation, false);
			stk_projectilePool = new Stack<cscr_Projectile>(Mathf.CeilToInt(ShotsPerSec * (projectile.flt_lifetime + 1)));
			// The sample projectile becomes the first pooled entry.
			ReturnProjectile(projectile);
		}
		else
		{
			stk_projectilePool = new Stack<cscr_Projectile>(0);
		}

		if(gobj_crosshair)
		{
			gobj_crosshair.transform.position += new Vector3(0, 0.5f, 0);
			gobj_crosshair.transform.localScale = Vector3.one * 2;
			gobj_crosshair.transform.parent = _transform;
		}
	}

	//called when in editor and a value get's changed
	private void OnValidate()
	{
		flt_minHeadTilt = Mathf.Clamp(flt_minHeadTilt, 0, 360);
		flt_maxHeadTilt = Mathf.Clamp(flt_maxHeadTilt, 0, 360);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(stk_projectilePool != null)
		{
			foreach(cscr_Projectile projectile in stk_projectilePool)
				if(projectile)
					Destroy(projectile.gameObject);
			// Null marks the pool as cleared, so ReturnProjectile destroys projectiles that come
			// back later.
			stk_projectilePool = null;
		}
	}

	protected override void Update()
	{
		base.Update();

		//Update flags
		IsTurning = false;

		//Aim for target
		if(target)
		{
			// TurnToTarget returns true once aimed, so IsTurning is its negation.
			IsTurning = !TurnToTarget(target);
		}

		//Update time to next shot
		flt_timeToNextShot -= Time.deltaTime;
		// bool_recharging is cleared only here; FireProjectile sets it and resets the timer.
		if(flt_timeToNextShot <= 0)
		{
			bool_recharging = false;
		}

		//Update preferred target
		cscr_AIUnit oldTarget = target;
		targeter.UpdatePreferredTarget(true);
		if(target != oldTarget)
		{
			// A newly chosen target gets a turn step in this same frame, so IsTurning matches it
			// before firing.
			if(target) //Just set new target
				IsTurning = !TurnToTarget(target);
			else //Lost track of target -> reset
				IsTurning = false;
		}
	}

	private void LateUpdate()
	{
		if(gobj_crosshair)
		{
			gobj_crosshair.SetActive(targeter.CurrentTarget != null && rangeIndicator.drawLines);

			if( gobj_crosshair.activeSelf)
			{
				Vector3 dir = trf_muzzles[int_activeMuzzle].transform.forward;
				Debug.DrawRay(trf_muzzles[int_activeMuzzle].transform.position, dir * 100, Color.red);

				Ray ray = new Ray(trf_muzzles[int_activeMuzzle].transform.position, dir);
				RaycastHit hit;
				// The raycast hits only layers 4 and 14.
				int mask = 0
					| (1 << 4)
						| (1 << 14)
						;
				if(Physics.Raycast(ray, out hit, 2000, mask))
				{
					gobj_crosshair.transform.position = new Vector3(hit.point.x,hit.point.y + 0.5f, hit.point.z);
				}
				else
				{

					gobj_crosshair.SetActive(false);
				}
			}
		}
	}

	protected cscr_Projectile GetProjectile(Vector3 position, Quaternion rotation, bool fire = true)
	{
		cscr_Projectile projectile = null;

		// Skips entries destroyed while pooled; an empty pool falls through to Instantiate.
		while(stk_projectilePool != null && stk_projectilePool.Count > 0)
		{
			projectile = stk_projectilePool.Pop();
			if(projectile)
				break;
		}

		if(!projectile)
		{
			projectile = Instantiate(pt_projectile) as cscr_Projectile;
			projectile.name = name + "_Projectile(Instantiated)";
		}
		projectile.gameObject.SetActive(true);
		projectile._transform.position = position;
		projectile._transform.rotation = rotation;
		// Parenting goes to the container, and Origin records the turret.
		projectile._transform.parent = objectsContainer;
		projectile.ObjectsContainer = objectsContainer;
		projectile.Origin = _transform;

		projectile.ipp_firedBy = this;

		// Awake passes false so the sample projectile is pooled without being fired.
		if(fire)
			projectile.FireProjectile();

		return projectile;
	}

	public void ReturnProjectile(cscr_Projectile projectile)
	{
		// No pool or no prefab means the projectile cannot be reused, so it is destroyed.
		if(stk_projectilePool == null || !pt_projectile)
		{
			//Is cleared (this is most probably in editor, when setting enabled to false in play-mode).
			Destroy(projectile.gameObject);
			return;
		}
		
		stk_projectilePool.Push(projectile);
		projectile.gameObject.SetActive(false);
	}

	protected bool TurnToTarget(cscr_AIUnit target)
	{
		if(!target)
			return false;

		//Calculate predicted aim position
		Vector3 predAimPos = bool_usePrediction ? CalculatePredictedAimPosition(target, trf_muzzles[int_activeMuzzle], pt_projectile) : target._transform.position;
		//Align to center between top and bottom of capsule collider
		Collider shipCol = target.ShipCollider;
		if(shipCol)
			predAimPos.y = shipCol.bounds.center.y;
		else
			predAimPos.y += 0.5f;

		return ClampRotationElevation(predAimPos);
	}

	private bool ClampRotationElevation(Vector3 aimPosition)
	{
		//Base rotation
		Vector3 currentRotation = trf_base.localRotation.eulerAngles;
		Vector3 deltaPosition = aimPosition - trf_base.position;
		float targetX = Mathf.Atan2(deltaPosition.x, deltaPosition.z) * Mathf.Rad2Deg;
		// Converts the world heading into the base's local angle by taking away the turret's own
		// yaw.
		targetX = 360 - _transform.rotation.eulerAngles.y + targetX;
		float angle = Mathf.MoveTowardsAngle(currentRotation.z, targetX, BaseTurnSpeed * Time.deltaTime);
		// Both angles are wrapped to 0..360; the difference is taken the short way round, so 359
		// and 1 are 2 apart.
		targetX = Mathf.Repeat(targetX, 360);
		angle = Mathf.Repeat(angle, 360);
		Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		trf_base.localRotation = rotation;


		float diffAbsX = Mathf.Abs(Mathf.DeltaAngle(angle, targetX));
		// The base counts as aligned within 1 degree, the head within 10.
		bool isRotated =  diffAbsX < 1;
		
		//Head rotation
		if(trf_head)
		{
			currentRotation = trf_head.localRotation.eulerAngles;
			deltaPosition = aimPosition - trf_head.position;
			float dist = Mathf.Sqrt(deltaPosition.x * deltaPosition.x + deltaPosition.z * deltaPosition.z);
			targetX = Mathf.Atan2(-deltaPosition.y, -dist) * Mathf.Rad2Deg;		//Get angle on determined axis
			targetX = 90 - targetX + 90;										//Change angle to match a 270+/90+ range rather than a -90 to 90 one
			targetX -= originalHeadEulerX;										//Add x angle from original rotation (to keep the 90/0/90 style of the y rotation if exported different)
			angle = Mathf.MoveTowardsAngle(currentRotation.x, targetX, HeadTurnSpeed * Time.deltaTime);
			targetX = Mathf.Repeat(targetX, 360);
			angle = Mathf.Repeat(angle, 360);
			rotation = Quaternion.AngleAxis(angle, Vector3.right);
			trf_head.localRotation = rotation;

			float diffAbsY = Mathf.Abs(Mathf.DeltaAngle(angle, targetX));
			isRotated = isRotated && diffAbsY < 10;
		}

		return isRotated;
	}

	public static Vector3 CalculatePredictedAimPosition(cscr_AIUnit target, Transform muzzle, cscr_Projectile projectile)
	{
		if(!projectile)
		{
			return target._transform.position;
		}

		var targetVelocity = target.GridObject.HasMover ? target.GridObject.Mover.Velocity : Vector3.zero;
		var predictedPosition = target._transform.position;

		// Compares squared horizontal speeds to avoid a square root; a target faster than the
		// projectile is aimed at directly.
		if(projectile.flt_movementSpeed * projectile.flt_movementSpeed < targetVelocity.x*targetVelocity.x + targetVelocity.z*targetVelocity.z)
		{
			Debug.LogWarning(string.Format("target to fast/missile to slow, for this system to work, the target can't outrun the bullet ;)\nProjectileSpeed:{0} ShipSpeed:({1},{2})", projectile.flt_movementSpeed, targetVelocity.x, targetVelocity.z));
			return predictedPosition;
		}

		int iterationCycles = 0;
		float timeToTarget = 0;
		const float fineStep = 0.01f;
		// All three refinement passes share one budget of 30 iterations.
		while(++iterationCycles <= 30)
		{
			if(!target.enabled)
				break;

			// Coarse pass in 1 s steps until the projectile could reach the predicted point in
			// time.
			predictedPosition = target._transform.position + targetVelocity * timeToTarget;

			//bullet took to long, so it must spawn before end of prediction range
			if(Vector3.Distance(muzzle.position, predictedPosition) <= projectile.flt_movementSpeed * timeToTarget)
			{
				//check in 1 Interval before
				timeToTarget--;
				while(++iterationCycles <= 30)
				{

					if(!target.enabled)
						break;

					predictedPosition = target._transform.position + targetVelocity * timeToTarget;


					//bullet took to long, so it must spawn before end of prediction range
					if(Vector3.Distance(muzzle.position, predictedPosition) <= projectile.flt_movementSpeed * timeToTarget)
					{
						//prediction was exactly this time now go some small steps further
						timeToTarget -= 0.1f;
						while(++iterationCycles <= 30)
						{
							if(!target.enabled)
								break;

							predictedPosition = target._transform.position + targetVelocity * timeToTarget;
							

							//bullet took to long, so it must spawn before end of prediction range
							if(Vector3.Distance(muzzle.position, predictedPosition) <=  projectile.flt_movementSpeed * timeToTarget)
							{
								break;
							}
							else
								timeToTarget += fineStep;
						}
					break;
					}
					else
						timeToTarget += 0.1f;
				}
			break;
			}
			else
				timeToTarget += 1;
		}
		
	
		// Prediction is horizontal only; height comes from the target itself.
		predictedPosition.y = target._transform.position.y;
		return predictedPosition;

		
	}

	#endregion
	protected override void DoUpgrade(cscr_Equipment upgradeTo)
	{
		base.DoUpgrade(upgradeTo);

		var turret = upgradeTo as cscr_Turret_Fire;

		if(!turret)
			return;

		trf_base = turret.trf_base;

		trf_head = turret.trf_head;
		
		flt_baseTurnSpeed = turret.flt_baseTurnSpeed;
		
		flt_headTurnSpeed = turret.flt_headTurnSpeed;
		
		flt_minHeadTilt = turret.flt_minHeadTilt;
		
		flt_maxHeadTilt = turret.flt_maxHeadTilt;
		
		bool_usePrediction = turret.bool_usePrediction;
		
		trf_muzzles = turret.trf_muzzles;
		// Keeps the muzzle index in range when the new turret has fewer muzzles.
		int_activeMuzzle = int_activeMuzzle % trf_muzzles.Length;
		
		pt_projectile = turret.pt_projectile;
		flt_firerate = turret.flt_firerate;
		ac_firingSound = turret.ac_firingSound;

		bool_recharging = turret.bool_recharging;
		flt_timeToNextShot = turret.flt_timeToNextShot;


		//Upgrade any projectiles from this turret
		foreach(var projectile in stk_projectilePool)
			if(projectile)
				projectile.UpgradeTo(pt_projectile);

		// Projectiles already in flight from this turret also take on the new prefab.
		var allProjectiles = FindObjectsOfType(typeof(cscr_Projectile)) as cscr_Projectile[];
		for(int i = 0; i < allProjectiles.Length; i++)
		{
			var projectile = allProjectiles[i];

			var projectileTurret = projectile.ipp_firedBy as cscr_Turret_Fire;
			if(projectileTurret != null && projectileTurret == this && projectile)
				projectile.UpgradeTo(pt_projectile);
		}
	}
	
	/// <summary>
	/// Copies the current aim to the new equipment so it does not snap back.
	/// </summary>
	protected override void ApplyData(cscr_Equipment newEquipment)
	{
		var turret = newEquipment as cscr_Turret_Fire;

		if(!turret)
			return;

		//Base
		if(trf_base && turret.trf_base)
			turret.trf_base.localRotation = trf_base.localRotation;

		//Head
		if(trf_head && turret.trf_head)
			turret.trf_head.localRotation = trf_head.localRotation;
	}
	
	protected void FireProjectile()
	{
		//Abort if not existing/is boarding
		if(!target || target.AssaultBoarding || target.RubberboatBoarding)
			return;

		//Expect to not be resetted
		if(bool_recharging)
			return;

		//Reset
		bool_recharging = true;

		//Get muzzle to spawn bullet from
		Transform muzzle = trf_muzzles[int_activeMuzzle];

		//Spawn bullet prefab
		cscr_Projectile bullet = GetProjectile(muzzle.position, muzzle.rotation);
		bullet.Target = target.gameObject;

		//Particle effects
		foreach(var p in bullet.GetComponentsInChildren<ParticleSystem> ())
			p.Play(false);

		//Sound effects
		if(ac_firingSound != null)
			cscr_AudioManager.Instance.Play(ac_firingSound, _transform, true, firingVolume, false, 1f, 390f);

		//Update active wheel index
		int_activeMuzzle = (int_activeMuzzle + 1) % trf_muzzles.Length;

		//Set time to get to next shot
		flt_timeToNextShot = 1 / ShotsPerSec;

		//Update preferred target
		targeter.UpdatePreferredTarget(false);
	}
}
