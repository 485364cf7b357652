/*
 * Runs one AI pirate boat that spawns its pirate crew, picks a random attackable objective and
 * moves over the pirate path grid: optionally to a random map point, then to the target, then to a
 * dock point where the crew is handed to the target. Start waits for the path manager and the
 * mission state, chooses a target, and for attacking or fleeing boats subscribes ShouldUpdate to
 * the mover. Arrived moves the boat to the next MovingState, while ShouldUpdate re-issues the path
 * for the current state. Fleeing and retreating swap the Arrived handler for Fled or Retreated,
 * which fade and destroy the boat once it is inside the destination spawn box. Zero health, or
 * staying empty of pirates for flt_emptyDieTime seconds, calls Die, which spawns a wreck with
 * castaways; mother ships also spawn extra units into their wave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RenteRex;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Fader))]
public sealed class cscr_AIUnit : cscr_Unit
{

	#region New var

	private enum MovingState
	{
		Retreating = -2,
		Fleeing = -1,
		ToRandom = 0,
		ToTarget,
		ToDock
	}

	/// <summary>
	/// Share of the map size used as the random target range on each axis; with mapsize.x of 100 a
	/// random x falls between -60 and 60.
	/// </summary>
	private const float flt_percentageOfMapForRandomPosition = 0.6f;

	/// <summary>
	/// Technical name: Millefiori.
	/// Base wreck object. Will be copied (instantiated) on death.
	/// Do not confuse it with the wreck object instance, spawned by this boat.
	/// </summary>
	public cscr_Wreck wrk_wreck;

	public bool bool_isMotherShip;

	/// <summary>
	/// Seconds MotherShipSpawnUnits waits between spawns.
	/// </summary>
	public int int_spawnrate;

	/// <summary>
	/// Prefabs a mother ship picks from at random for each spawn.
	/// </summary>
	public cscr_AIUnit[] units;

	/// <summary>
	/// When set, an attacking boat heads to a random point before its target. Units spawned by a
	/// mother ship have it cleared.
	/// </summary>
	public bool bool_moveToRandomPos;

	/// <summary>
	/// Marks the first spawned pirate as leader, and makes the first castaway deployed on death the
	/// leader.
	/// </summary>
	public bool bool_hasPirateLeaderOnBoard;

	// Sound
	public AudioClip ac_happyPirate;
	public Transform trf_animationHandle;
	/// <summary>
	/// Awake gives this renderer its own material copy, so the texture offset written in
	/// UpdateHealthbar changes only this boat's bar.
	/// </summary>
	private Renderer ren_healthbar;
	private TextMesh tm_remainingPirates;
	/// <summary>
	/// Taken from the first child whose name contains "Conflagration"; FadeGameObject and
	/// FadeAndDestroy switch it on and off.
	/// </summary>
	private cscr_Conflagration clg_fireEmitter;

	/// <summary>
	/// Health 
	/// </summary>
	public float flt_health = 100f;

	/// <summary>
	/// current Health
	/// </summary>
	private float flt_currentHealth;

	/// <summary>
	/// Filled at the end of Start with every child Conflagration. Until then, health changes light
	/// no fires.
	/// </summary>
	private readonly List<cscr_Conflagration> fires = new List<cscr_Conflagration>();

	public float CurrentHealth
	{
		get { return flt_currentHealth; }
		set
		{
			// Boarded boats ignore health changes, and an unchanged value skips the fire
			// recalculation.
			if (AssaultBoarding || RubberboatBoarding || flt_currentHealth == value)
			{
				return;
			}

			flt_currentHealth = value;
			float stepSize = 1 / (float)fires.Count;

			// backwards, to go from no-purple to full-purple
			for (int i = 0; i < fires.Count; i++)
			{
				// Each fire owns an equal slice of lost health and fills over it in list order.
				// With 4 fires the step is 0.25. At 50 of 100 health the lost share is 0.5, so
				// fires 0 and 1 get intensity 1 and fires 2 and 3 clamp to 0.
				float stepAmount = 1 - (flt_currentHealth / flt_health);
				float stepStart = stepSize * i;
				fires[i].FireIntensity = Mathf.Clamp01(-((stepStart - stepAmount) / stepSize));
			}
		}
	}

	/// <summary>
	/// Time after which ship sinks, if there are no pirates left
	/// </summary>
	public float flt_emptyDieTime = 200f;
	/// <summary>
	/// Counts down in Update only while the boat has no pirates left; nothing shown here resets it.
	/// </summary>
	private float flt_emptyDieTimer;

	private float flt_delayStartMovement;

	/// <summary>
	/// If positive when Start runs and the boat is not hiding, the engine stays off for this many
	/// seconds before EnableMovement restarts it.
	/// </summary>
	public float DelayStartMovement
	{
		set { flt_delayStartMovement = value; }
	}

	public EnemyState es_state = EnemyState.Idle;
	/// <summary>
	/// Set once no pirates remain. From then on, Update skips the random-time logic below the
	/// empty-ship timer.
	/// </summary>
	public bool IsAboutToDie { get; private set; }

	/// <summary>
	/// The value -1000 means no movement state has been chosen yet; Arrived and ShouldUpdate return
	/// early while it holds.
	/// </summary>
	private MovingState ms_state = (MovingState)(-1000);

	private cscr_Wave w_wave;

	public cscr_Wave Wave
	{
		get { return w_wave; }
		set { w_wave = value; }
	}

	// Indicator can be changed in the inspector in this instance. 
	// Therefore we can set a new Indicator for each boat in the scene
	public GameObject targetIndicator;
	private GameObject instantiatedTargetIndicator;

	/// <summary>
	/// Countdown in seconds. If it reaches zero while the boat is still heading to its random
	/// point, Update forces Arrived so the boat moves on to its target.
	/// </summary>
	public float flt_randomTime = 20f;
	private cscr_CivilianUnit target;
	/// <summary>
	/// Returned by the target's DockBoat. Null means no dock is free yet; OnDestroy releases the
	/// dock only when it is set.
	/// </summary>
	private GameObject dockPoint;
	/// <summary>
	/// One spawn box of the retreat wave, picked at random by Flee.
	/// </summary>
	private cscr_SpawnBox fleeSpawnBox;
	private float flt_boundaryFadeStartTime;
	private Collider col_shipCollider;
	/// <summary>
	/// Set only by the first SetOrigin call; it is the destination for Retreat and is passed on to
	/// units a mother ship spawns.
	/// </summary>
	private cscr_SpawnBox sb_origin;
	/// <summary>
	/// Vector3.zero means no random point has been chosen yet; SetPathToRandom picks it once and
	/// keeps it.
	/// </summary>
	private Vector3 randomPosition;
	private List<cscr_CivilianUnit> lst_targetList;

	public Collider ShipCollider
	{
		get { return col_shipCollider; }
	}

	#endregion

	#region Unity Messages

	protected override void Awake()
	{
		base.Awake();

		// Without a Healthbar child, both the bar and the pirate counter stay null and
		// UpdateHealthbar returns at once.
		var healthbarTransform = _transform.FindChild("Healthbar");
		if (healthbarTransform)
		{
			ren_healthbar = healthbarTransform.GetComponent<Renderer>();
			ren_healthbar.material = new Material(ren_healthbar.material);
			tm_remainingPirates = healthbarTransform.GetComponentInChildren<TextMesh>();
			if (!tm_remainingPirates)
				Debug.LogError("Unit has no Text Mesh!", this);
		}
		else
			Debug.LogError("Unit has no health bar!", this);

		if (cscr_Armory.Instance.dayMode == DayMode.DUSK)
			this.DuskMode();

		FillPirates();
        foreach (Transform child in _transform)
        {
            if (!child.name.Contains("Conflagration"))
                continue;
            clg_fireEmitter = child.GetComponent<cscr_Conflagration>();
            break;
        }
        col_shipCollider = GetComponent<Collider>();

		flt_emptyDieTimer = flt_emptyDieTime;
		flt_currentHealth = flt_health;

		// The engine stays off until Start decides the boat's behaviour.
		StopEngine(0f);
	}

	private IEnumerator Start()
	{
		bool_isFadeOut = false;

		while (cscr_PathManager.Instance == null)
			yield return null;

		// Handlers are cleared before Arrived is added, so a repeated Start-up path cannot
		// subscribe it twice.
		GridObject.Mover.grid = cscr_PathManager.Instance.grid_pirates;
		ClearMoverArrived();
		GridObject.Mover.Arrived += Arrived;

		var currentMission = cscr_Mission.CurrentMission;
		// No decisions are made while the mission is in its victorious or tutorial state.
		while ((currentMission.MissionState == MissionState.VICTORIOUS) || (currentMission.MissionState == MissionState.TUTORIAL))
		{
			yield return null;
		}

		if (currentMission.bool_holdMovementUntilFirstWave) {
			while (currentMission.MissionState != MissionState.PLAYING || !GridObject.Mover.CanMove) {
				yield return null;
			}
		}

		// The capacity equals the objective count. SetTarget reads a capacity of zero as a mission
		// with no objectives.
		lst_targetList = new List<cscr_CivilianUnit>(currentMission.arr_objectives.Length);

		// A non-instant-move boat flees at once when the mission has a retreat wave and either
		// this boat belongs to it or its spawn boxes differ from this wave's. An objective must
		// also forbid fleeing pirates, or require fleeing mother ships to be killed while this
		// boat is one.
		if (w_wave.waveType != WaveType.InstantMoveWhenSeenByPlayerShip &&
			currentMission.RetreatWave != null &&
			(w_wave == currentMission.RetreatWave || !currentMission.RetreatWave.spawnBoxes.ContentEquals(w_wave.spawnBoxes)) &&
			currentMission.arr_objectives.Any(unit => unit.winCondition == WinCondition.NoFleeingPirates
				|| ((unit.winCondition == WinCondition.KillFleeingMotherShips) && bool_isMotherShip)))
			Flee();

		// SetTarget returns immediately for docked, docking, fleeing or hiding boats. Otherwise it
		// waits until a target exists.
		yield return StartCoroutine(SetTarget());

		switch (es_state)
		{
			case EnemyState.Attacking:
			if (bool_moveToRandomPos) {
				ms_state = MovingState.ToRandom;
				SetPathToRandom ();
			} else {
				ms_state = MovingState.ToTarget;
				SetPathToTarget ();
			}
				// Re-issues the path for the current movement state whenever the mover updates.
				GridObject.Mover.Updated += ShouldUpdate;
				break;
			case EnemyState.Fleeing:
				// If the boat already fled above, this call returns at once on the Fleeing check,
				// and only ShouldUpdate gets subscribed.
				Flee();
				GridObject.Mover.Updated += ShouldUpdate;
				break;
			case EnemyState.Docked:
				// A boat placed already docked takes a target, which SetTarget skips for it, and
				// claims its dock point at once; ActualDock hands its crew over to the target.
				SetTargetOnce();
				dockPoint = target.DockBoat(this);
				ActualDock();
				break;
			default:
				if (es_state == EnemyState.Idle || es_state == EnemyState.Hide)
					StopEngine(0f);
				break;
		}

		// A delayed boat starts its mother-ship spawning from EnableMovement; every other boat
		// starts it here.
		if (flt_delayStartMovement > 0f && es_state != EnemyState.Hide) {
			StopEngine(0f);
			Invoke("EnableMovement", flt_delayStartMovement);
		} else if (gameObject.activeInHierarchy && enabled)
			StartCoroutine(MotherShipSpawnUnits());

		// A boat that docked during Start has already faded out, so it skips this
		// snap-to-invisible then one-second fade-in.
		if (!bool_isFadeOut) {
			FadeGameObject (false, 0f, false);
			FadeGameObject (true, 1f, false);
		}

		foreach (Transform child in _transform) {
			cscr_Conflagration fire = child.GetComponent<cscr_Conflagration>();
			if (!fire)
				continue;

			fires.Add(fire);
		}
	}

	/// <summary>
	/// Helicopters and rubberboats are unparented first, so they are not destroyed along with the
	/// boat.
	/// </summary>
	private void OnDestroy()
	{
		var helicopters = GetComponentsInChildren<cscr_Helicopter>();
		foreach (cscr_Helicopter helicopter in helicopters)
		{
			helicopter._transform.parent = null;
		}

		var rubberboats = GetComponentsInChildren<cscr_Rubberboat>();
		foreach (cscr_Rubberboat rubberboat in rubberboats)
		{
			rubberboat._transform.parent = null;
		}

		cscr_ObjectCache.Instance.UnregisterAIUnit(this);
		if (target && target.GridObject.Mover) {
			GridObject.Mover.Updated -= ShouldUpdate;
		}

		// Frees the claimed dock on the target, so other boats can use it.
		if (dockPoint)
			target.RemoveBoat(this);

		if (w_wave)
			w_wave.UnitKilled(this);
    }

    protected override void Update()
    {
        // The guards below run in order. Paused, non-playing, docked, destroyed and wave-less
        // boats do nothing this frame.
        if (cscr_Flags.Paused)
        {
            return;
        }
        if (cscr_Mission.CurrentMission.MissionState != MissionState.PLAYING)
            return;

        if (es_state == EnemyState.Docked)
            return;

		// Stop checking after triggering
		if (IsDestroyed)
			return;

		// If we don't have a wave we're broken;
		if (!w_wave)
			return;

		base.Update();

		// A target that has left the level is swapped for a fresh random one.
		if (es_state == EnemyState.Attacking && target && !target._transform.position.IsWithinLevel())
			SetTargetOnce();

		UpdateHealthbar();

		// A hidden boat in an instant-move wave starts its engine and flees once any player unit
		// is within its detection radius.
		if (w_wave.waveType == WaveType.InstantMoveWhenSeenByPlayerShip
			&& es_state == EnemyState.Hide
			&& CheckSurroundings()) {
				Debug.Log ("start retreat");
				StartEngine (0f);
				Flee ();
			}

		if (flt_currentHealth <= 0) {
			Die ();
			return;
		}

		// Pirates bailed out
		if (InstancedPirates.Count == 0) {
			IsAboutToDie = true;

			// Time until the ship sinks when there are no pirates left
			flt_emptyDieTimer -= Time.deltaTime;
			if (flt_emptyDieTimer <= 0d && es_state != EnemyState.Docked) {
				Die ();
				return;
			}
		}

		if (IsAboutToDie)
			return;

		if (flt_randomTime > 0f) {
			flt_randomTime -= Time.deltaTime;
			if (flt_randomTime <= 0f) {
				flt_randomTime = 0f;
				if (GridObject.HasMover && fearAmount == 0 && es_state == EnemyState.Attacking && ms_state == MovingState.ToRandom)
					Arrived();
			}
		}
	}

	#endregion

	/// <param name="spawn">The box this spawned on.</param>
	public void SetOrigin(cscr_SpawnBox spawn)
	{
		// Only the first origin sticks; later calls are ignored.
		if (sb_origin)
			return;

		sb_origin = spawn;
	}

	#region Health Meter and Health Bar

	private void UpdateHealthbar()
	{
		if (!ren_healthbar)
			return;

		// Docked, hiding and destroyed boats hide the bar entirely.
		if (es_state == EnemyState.Docked || es_state == EnemyState.Hide || bool_destroyed) {
			ren_healthbar.gameObject.SetActive (false);
			return;
		}
		ren_healthbar.gameObject.SetActive (true);
        ren_healthbar.enabled = true;
		float healthPercentage = flt_currentHealth / flt_health;
		Material healthbarMaterial = ren_healthbar.materials [1];
		// The second material scrolls vertically by half the health share: full health gives
		// offset 0.5, half health 0.25 and zero health 0.
		healthbarMaterial.SetTextureOffset ("_MainTex", new Vector2 (0, healthPercentage * .5f));
	}

	private void UpdatePirateCount() {
		if (tm_remainingPirates)
			tm_remainingPirates.text = RemainingPirates.ToString (CultureInfo.InvariantCulture);
	}

	#endregion

	#region Fading

	/// <summary>
	/// Fades in or out this object and all pirates. 
	/// </summary>
	/// <param name="fadeIn">True to fade in, false to fade out this object.</param>
	/// <param name="duration">The duration of the fade.</param>
	/// <param name="killAfterFade">If true it will destroy itself after the fade is done.</param>
	private void FadeGameObject(bool fadeIn, float duration, bool killAfterFade) {
		// The object is activated first, so the fade can run even if it was inactive.
		gameObject.SetActive (true);
		gameObject.Fade (fadeIn, duration, true, killAfterFade);
		foreach (cscr_Pirate pirate in InstancedPirates) {
			if (pirate)
				pirate.gameObject.Fade (fadeIn, duration, true, killAfterFade);
		}

		// REMARK Lights must be turned off due to various technical reasons.
		if (fadeIn) {
			// bool_isFadeOut records the last fade direction; Start reads it to skip its own
			// fade-in.
			ren_healthbar.gameObject.SetActive(true);
			clg_fireEmitter.Enable();
			bool_isFadeOut = false;
			Light[] lights = GetComponentsInChildren<Light> ();
			foreach (Light light in lights) {
				light.enabled = true;
			}
			foreach (cscr_Conflagration fire in fires)
			{
				fire.enabled = true;
			}
			cscr_WaveParticles[] waveParticleSystems = GetComponentsInChildren<cscr_WaveParticles> ();
			foreach (cscr_WaveParticles waveParticleSys in waveParticleSystems) {
				waveParticleSys.AllowParticles = true;
			}
		} else {
			ren_healthbar.gameObject.SetActive(false);
			clg_fireEmitter.Disable();
			bool_isFadeOut = true;
			Light[] lights = GetComponentsInChildren<Light> ();
			foreach (Light light in lights) {
				light.enabled = false;
			}
			foreach (cscr_Conflagration fire in fires)
			{
				fire.enabled = false;
			}
			cscr_WaveParticles[] waveParticleSystems = GetComponentsInChildren<cscr_WaveParticles> ();
			foreach (cscr_WaveParticles waveParticleSys in waveParticleSystems) {
				waveParticleSys.AllowParticles = false;
			}
		}
	}
	#endregion

	#region Movement

	private void Arrived()
	{
		// While fear is active, arrivals do not advance the movement state.
		if (fearAmount > 0) 
		{
			return;
		}
		if (ms_state == (MovingState) (-1000) || ms_state == MovingState.Fleeing)
            return;
		switch (ms_state++)
		{
			case MovingState.ToRandom:
				SetPathToTarget();
				break;
			case MovingState.ToTarget:
				SetPathToDock();
				break;
			case MovingState.ToDock:
				GridObject.Mover.Updated -= ShouldUpdate;
				ActualDock();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void ShouldUpdate() {
		if (ms_state == (MovingState) (-1000))
			return;

		switch (ms_state)
		{
			case MovingState.ToRandom:
				SetPathToRandom();
				// A boat that is already inside the target's area while heading to its random
				// point skips ahead to the target leg.
				if (target.GridObject.IsInsideMe(GridObject.WorldPosition)) {
					Debug.Log ("This pirate was lucky", this);
					Arrived ();
				}
				break;
			case MovingState.ToTarget:
				SetPathToTarget();
				break;
			case MovingState.ToDock:
				SetPathToDock();
				break;
			case MovingState.Fleeing:
				SetPathToFlee();
				break;
			case MovingState.Retreating:
				SetPathToRetreat();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	private void SetPathToRandom()
	{
		// The point is chosen once. If it lands within 1.5 times the stopping distance of the
		// boat, it is shifted by twice that distance and wrapped into 0 to mapsize with
		// Mathf.Repeat. With mapsize.x 100, x of -3 and stopping distance 5, it becomes 7.
		if (randomPosition == Vector3.zero)
		{
			randomPosition.x = Random.Range(-cscr_Armory.Instance.mapsize.x * flt_percentageOfMapForRandomPosition, cscr_Armory.Instance.mapsize.x * flt_percentageOfMapForRandomPosition);
			randomPosition.z = Random.Range(-cscr_Armory.Instance.mapsize.y * flt_percentageOfMapForRandomPosition, cscr_Armory.Instance.mapsize.y * flt_percentageOfMapForRandomPosition);
			
			if (_transform.position.ToFlat2D().WithinRange(randomPosition.ToFlat2D(), flt_stoppingDistance * 1.5f))
			{
				randomPosition.x = Mathf.Repeat(randomPosition.x + flt_stoppingDistance * 2, cscr_Armory.Instance.mapsize.x);
				randomPosition.z = Mathf.Repeat(randomPosition.z + flt_stoppingDistance * 2, cscr_Armory.Instance.mapsize.y);
			}
			_transform.LookAt (randomPosition);
		}
		SetPathTo(randomPosition);
	}

	#endregion

	#region Targeting

	/// <summary>
	/// Sets a target with which this unit can then interact.
	/// </summary>
	[NotNull]
	private IEnumerator SetTarget()
	{
		// Don't retarget, if we're docked
		if (es_state == EnemyState.Docked || es_state == EnemyState.Docking || es_state == EnemyState.Fleeing || es_state == EnemyState.Hide)
			yield break;

		if (lst_targetList.Capacity <= 0)
		{
			es_state = EnemyState.Idle;
            Debug.LogError("No targets!");
			yield break;
		}

		while (target == null)
		{
			if (SetTargetOnce())
				break;

			// no valid targets, wait and try again.
			yield return new WaitForSeconds (.5f);
		}
	}

	/// <summary>
	/// Tries once to set a target for this unit.
	/// </summary>
	/// <returns>True if it found a valid target.</returns>
	/// <seealso cref="SetTarget"/>
	private bool SetTargetOnce()
	{
		// Rebuilds the candidate list on every call from attackable objectives inside the level.
		// When none qualify it returns false and leaves the current target as it is.
		lst_targetList.Clear ();
		foreach (cscr_CivilianUnit unit in cscr_Mission.CurrentMission.arr_objectives) {
			if (unit.bool_canBeAttacked && unit._transform.position.IsWithinLevel())
				lst_targetList.Add (unit);
		}
		if (lst_targetList.Count == 0)
			return false;

		target = lst_targetList.GetRandom();
		// A success always puts the boat into Attacking, whatever its previous state.
		es_state = EnemyState.Attacking;
		return true;
	}

	private void SetPathToTarget()
	{
		// Heads for the nearest pirate-grid point around the target within its detection radius.
		SetPathTo(target.GridObject.GetClosestPointToThis(_transform.position, target.DetectionRadius, cscr_PathManager.Instance.grid_pirates));
	}

	private void SetPathToFlee() {
		SetPathTo(fleeSpawnBox.GridObject.GetClosestPointToThis(_transform.position, cscr_GridObjectRadius.Zero, cscr_PathManager.Instance.grid_pirates));
	}

	#endregion

	#region Docking

	private void SetPathToDock() {
		if (!target)
			throw new ArgumentException ("Why don't we have a friggin' target?!");

		// We're dead or something, don't go anywhere
		if (target.float_isFadingTime > 0)
		{
			SetPathToTarget();
			return;
		}

		// Try again shortly
		if (dockPoint == null)
			dockPoint = target.DockBoat (this);

		// No free dock: the boat heads at the target with all arrival handlers removed, and the
		// first time it also fades out and hands its crew over. Docked sets the Docked state, but
		// Docking is written straight after, so this branch hands the crew over only once.
		if (dockPoint == null) {
			SetPathTo (target._transform.position);
			ClearMoverArrived ();
			if (es_state != EnemyState.Docked && es_state != EnemyState.Docking) {
				// The boat is destroyed after the fade only if the target has a lose condition
				// other than None or InRange.
				FadeGameObject(false, 2f, target.loseCondition != LoseCondition.None && target.loseCondition != LoseCondition.InRange);
				Docked (false);
			}
			es_state = EnemyState.Docking;
			return;
		}
		es_state = EnemyState.Docking;

		// The small stopping distance brings the boat close to the dock point.
		flt_stoppingDistance = 2f;

		SetPathTo (dockPoint.transform.position);
	}

	/// <summary>
	/// Removes all three arrival handlers. Removing one that is absent has no effect, so this runs
	/// before every new subscription to leave just one handler.
	/// </summary>
	private void ClearMoverArrived() {
		GridObject.Mover.Arrived -= Arrived;
		GridObject.Mover.Arrived -= Fled;
		GridObject.Mover.Arrived -= Retreated;
	}

	/// <summary>
	/// Sets position once to the drydock.
	/// </summary>
	private void ActualDock()
	{
		ClearMoverArrived ();
		// dockpoint might have been deactivated while we go
		if (dockPoint == null)
		{
			SetPathTo (target._transform.position);
			ClearMoverArrived ();
			FadeGameObject(false, 2f, target.loseCondition != LoseCondition.None && target.loseCondition != LoseCondition.InRange);
			Docked (false);
			return;
		}
		Docked (true);
		UpdateHealthbar ();
		Transform dockTransform = dockPoint.transform;
		// Once docked, the boat stops colliding and moving, snaps to the dock transform as a
		// child, and fades out.
		col_shipCollider.enabled = false;

		// We don't want to rotate or move ANYMORE
		GridObject.Mover.CanMove = false;

		_transform.parent = dockTransform;
		_transform.localPosition = Vector3.zero;
		_transform.localRotation = Quaternion.identity;
		FadeGameObject(false, 2f, target.loseCondition != LoseCondition.None && target.loseCondition != LoseCondition.InRange);
	}

	/// <summary>
	/// Hands the boat over to the target: it clears assault state, disables nav obstacles,
	/// unregisters the boat, and counts it as gone for its wave. Then it passes each remaining
	/// pirate's material to the target before registering the boat there and killing the crew.
	/// </summary>
	private void Docked(bool stopMoving) {
		Heli_AssaultedBy = null;
		RB_AssaultedBy = null;
		AssaultTargeting = RubberboatTargeting = false;
		var arr_obstacle = GetComponentsInChildren<NavMeshObstacle>();
		if (stopMoving) {
			StopEngine(0f);
		}
		es_state = EnemyState.Docked;
		foreach (NavMeshObstacle nmo in arr_obstacle) {
			nmo.enabled = false;
		}

        #region decommissioning of ship
        cscr_ObjectCache.Instance.UnregisterAIUnit(this);

        if (w_wave)
            w_wave.UnitKilled(this);

        #endregion

        // The cheer plays only while the target meter is under 0.2.
        if (ac_happyPirate && cscr_IngameInterface.Instance.targetMeter.progress < .2f)
            cscr_AudioManager.Instance.Play(ac_happyPirate,
                Camera.main.transform,
                false,
                0.0001f,
                false,
                1.0f,
                375.0f,
                0.0f,
                false);

        if (target)
        {
            for (int i = RemainingPirates; i > 0; i--)
            {
				try
				{
					cscr_Pirate pirate = GetPirate(true, true);
					if (pirate)
					{
						target.AddPirate(pirate.trf_body.GetComponent<Renderer>().material);
					}
					else
					target.AddPirate(null);
				}
				catch(IndexOutOfRangeException)
				{
					Debug.LogWarning("Out Of Range", this);

					// Debug.Break pauses the editor so the failed hand-over can be inspected.
					Debug.Break ();
				}
            }
            target.AddBoat(this);
            KillPirates();
        }
	}

	#endregion

	/// <summary>
	/// Uses the first child tagged PirateSpawn. Spawn point i gets prefab pir_pirates[i], and any
	/// spawn points beyond the prefab array are ignored.
	/// </summary>
	public void FillPirates() {
		Transform pirateSpawnGroup = null;
		foreach (Transform child in _transform)
		{
			if (child.tag != "PirateSpawn")
				continue;

			pirateSpawnGroup = child;
			break;
		}
		if (pirateSpawnGroup == null)
		{
			Debug.LogError("No PirateSpawn found in " + name);
			return;
		}
		for (int i = 0; i < pirateSpawnGroup.childCount; i++)
		{
			// find different amount of pirates. For raft or other ships
			if(i>=pir_pirates.Length){
				break;
			}
			Transform pirSpawn = pirateSpawnGroup.GetChild(i);
			if (!pirSpawn)
				continue;

			cscr_Pirate piratePrefab = pir_pirates[i];
			cscr_Pirate pirate = Instantiate(piratePrefab, pirSpawn.position, pirSpawn.rotation) as cscr_Pirate;
			// The integer Random.Range excludes its upper bound, so one of the first six wreck
			// skins is chosen.
			pirate.trf_body.GetComponent<Renderer>().material = wrk_wreck.pir_skins[UnityEngine.Random.Range(0, 6)];
			pirate._transform.parent = pirSpawn;

			InstancedPirates.Add(pirate);
		}
		UpdatePirateCount();
		if (bool_hasPirateLeaderOnBoard)
		{
			InstancedPirates[0].bool_pirateLeader = true;
		}
	}

	#region Die
	[ContextMenu("Die")]
	private void DieInspector() {
		Die();
	}

	/// <summary>
	/// Kills itself by setting the Health to 0 and sinking it into the ocean.
	/// </summary>
    protected override void Die(bool dieInstant = true)
    {
        base.Die(dieInstant);
		cscr_Armory.Instance.KillAiUnit();
		if (w_wave)
			w_wave.UnitKilled (this);
		if (wrk_wreck)
		{
			var wreck = Instantiate(wrk_wreck, _transform.position, _transform.rotation) as cscr_Wreck;
			var remainingPirates = RemainingPirates;
			for (int i = 0; i < remainingPirates; i++)
            {   
                try
                {
                    var pirate = GetPirate(true, true);
                    wreck.DeployCastaway(pirate == null ? null : pirate.trf_body.GetComponent<Renderer>().material,
                        i == 0 && bool_hasPirateLeaderOnBoard);
                }
                catch (IndexOutOfRangeException)
                {
                    
                }

			}
		}
		UpdateHealthbar ();
    }

    public override void KillPirates()
    {
        base.KillPirates();
        // Keeps the on-ship pirate counter in step after crew changes.
        UpdatePirateCount();
    }

	public override cscr_Pirate GetPirate(bool fade, bool destroy = false) {
		cscr_Pirate pirate = base.GetPirate(fade, destroy);
		UpdatePirateCount ();
		return pirate;
	}
	#endregion

	#region Dusk mode
	private void DuskMode()
	{
		foreach (Renderer childRenderer in _transform.GetComponentsInChildren<Renderer>())
		{
			Color newColor = new Color(0.1f, 0.1f, 0.1f, 1f);
			Color newSpecColor = new Color(0.6f, 0.6f, 0.6f, 1f);
			// Every child renderer gets the dark dusk main colour and a grey specular colour.
			childRenderer.material.SetColor("_MainColor", newColor);
			childRenderer.material.SetColor("_SpecColor", newSpecColor);
		}
	}
	#endregion

	/// <summary>
	/// Moves the boat from its wave into the mission's retreat wave and sends it to a random spawn
	/// box of that wave, where Fled is the arrival handler. Without a retreat wave the boat is left
	/// wave-less, and Update then returns early each frame.
	/// </summary>
	private void Flee() {
		if (es_state == EnemyState.Fleeing)
		return;

		if (w_wave)
			w_wave.UnitKilled (this);
		w_wave = cscr_Mission.CurrentMission.RetreatWave;
        if (w_wave == null)
        {
            Debug.LogError("The mission does not have a retreat wave!", this);
            return;
        }

		es_state = EnemyState.Fleeing;
		ms_state = MovingState.Fleeing;
		w_wave.AddActiveUnit(this, false);
		fleeSpawnBox = w_wave.spawnBoxes [UnityEngine.Random.Range (0, w_wave.spawnBoxes.Length)];
		SetPathToFlee ();
		ClearMoverArrived();
		GridObject.Mover.Arrived += Fled;
	}

	private void Fled() {
		// The mover may stop at a grid point outside the box; such arrivals are ignored.
		if (!fleeSpawnBox.GridObject.IsInsideMe(_transform.position))
			return;

		FadeAndDestroy ();
		// The mission's retreat flags are set only for boats still in the Fleeing state.
		if (es_state == EnemyState.Fleeing) {
			cscr_Mission.CurrentMission.EnemyRetreated = true;
			if (bool_isMotherShip)
				cscr_Mission.CurrentMission.MotherShipRetreated = true;
		}
	}

	/// <summary>
	/// Sends the boat back to its origin spawn box, where Retreated fades it out.
	/// </summary>
	public void Retreat() {
		es_state = EnemyState.Retreating;
		ms_state = MovingState.Retreating;
		SetPathToRetreat ();
		ClearMoverArrived ();
		GridObject.Mover.Arrived += Retreated;
	}

	private void FadeAndDestroy() {
		clg_fireEmitter.Disable();
		if (w_wave)
			w_wave.UnitKilled (this);
		// Setting IsDestroyed stops Update; the five-second fade then destroys the object.
		IsDestroyed = true;
		FadeGameObject(false, 5f, true);
	}

	private void Retreated() {
		if (es_state != EnemyState.Retreating)
			return;

		if (!sb_origin.GridObject.IsInsideMe(_transform.position))
			return;
		
		FadeAndDestroy ();
	}

	private void SetPathToRetreat() {
		SetPathTo(sb_origin.GridObject.GetClosestPointToThis(_transform.position, cscr_GridObjectRadius.Zero, cscr_PathManager.Instance.grid_pirates));
	}

	/// <summary>
	/// Non-mother ships exit at once. Otherwise, while the object lives, it waits int_spawnrate
	/// seconds outside of pauses and spawns one random unit 7 units to the left or right. Spawning
	/// happens only while the mother ship is alive, undocked, inside the level and the mission
	/// allows boats.
	/// </summary>
	private IEnumerator MotherShipSpawnUnits() {
		if (!bool_isMotherShip)
			yield break;

		while (true) {
			while (cscr_Flags.Paused)
				yield return null;
			yield return new WaitForSeconds (int_spawnrate);
			while (cscr_Flags.Paused)
				yield return null;
			if (!IsDestroyed && !IsAboutToDie && es_state != EnemyState.Docked
				&& cscr_Mission.CurrentMission.CanSpawnBoats
				&& _transform.position.IsWithinLevel()) {
				var unit = (cscr_AIUnit) Instantiate (units[Random.Range (0, units.Length)], _transform.position + _transform.right * (Random.Range(0, 2) == 0 ? -7 : 7), _transform.rotation);
				unit.StartEngine(0f);
				unit.SetOrigin (sb_origin);
				unit.bool_moveToRandomPos = false;
				
				// The child joins the mother's wave, or flees when the mother has none. It also
				// shares the mother's parent and origin.
				if (w_wave) {
					unit.w_wave = w_wave;
					unit.w_wave.AddActiveUnit (unit, true);
					yield return null;
				} else 
					unit.Flee ();
				unit._transform.parent = _transform.parent;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Distances are compared on the flat plane against this boat's detection radius, checking
	/// chosen player units, rubberboats and helicopters.
	/// </summary>
	public bool CheckSurroundings() {
		foreach (cscr_PlayerUnit player in cscr_Armory.Instance.ChosenUnits) {
			if (_transform.position.ToFlat2D ().WithinRange(player._transform.position.ToFlat2D(), flt_detectionRadius)) {
				return true;
			}
		}
		foreach (cscr_Rubberboat rubberboat in cscr_ObjectCache.Instance.roc_rubberboats) {
			if (_transform.position.ToFlat2D ().WithinRange(rubberboat._transform.position.ToFlat2D(), flt_detectionRadius)) {
				return true;
			}
		}
		foreach (cscr_Helicopter helicopter in cscr_ObjectCache.Instance.roc_helis) {
			if (_transform.position.ToFlat2D ().WithinRange(helicopter._transform.position.ToFlat2D(), flt_detectionRadius)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Called by name through Invoke from Start after the start delay.
	/// </summary>
	private void EnableMovement() {
		StartEngine (0f);
		if (gameObject.activeInHierarchy && enabled)
			StartCoroutine(MotherShipSpawnUnits ());
	}
}
