/*
 * Runs a docked boat through a repeating cycle: wait at the dock, pick a target in range, travel
 * out, assault or rescue it, return, and unload captured pirates. The Idle coroutine drives this
 * loop, searching first for civilian units, then AI units, then wrecks, and awaiting the trip
 * coroutine for whichever it finds. Update works alongside it, using the shared state and target
 * fields to re-path toward the target each frame and to drop targets that are spent. Targets are
 * claimed through flags on the other objects (RubberboatTargeting, RB_AssaultedBy, TargetedBy),
 * and the Free methods release those claims on each loop pass, on recall and on destroy. Most
 * steps hold while the global pause flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(cscr_MovingGridObject))]
public sealed class cscr_Rubberboat : MonoBehaviour, IAssaulter, IRescuer, IMover
{
	/// <summary>
	/// The order of these values matters: checks of the form state &gt;= Idle treat Idle, Moving,
	/// RescueOrAssault and Unloading as "undocked or busy", and TakeOff proceeds only while the
	/// state is still Docked.
	/// </summary>
	private enum MovingState { Docked, Undocking, Idle, Moving, RescueOrAssault, Unloading }
	/// <summary>
	/// Seconds the Idle loop lets the boat sit with a null target before it recalls the boat to the
	/// dock.
	/// </summary>
	const float noTargetTime = 5f;

	/// <summary>
	/// TakePirate parents each captured pirate to the next pirate spawn slot, so the array length
	/// caps how many pirates fit per trip; the marines are shown on takeoff and faded out on
	/// unload.
	/// </summary>
	public Transform[] trf_pirateSpawns, trf_marines;
	public cscr_Addon_Boats ab_dock;
	public cscr_AssaultComponent ascom_assault;
	public cscr_RescueComponent recom_rescue;

	public float flt_assaultTimeSmall;

	cscr_Wreck wrk_target;
	cscr_AIUnit ai_target;
	cscr_CivilianUnit civ_target;
	/// <summary>
	/// While this is non-null, Update re-paths toward it every frame; the arrival coroutines set it
	/// to null so the boat stops chasing while it works.
	/// </summary>
	Transform target;
	Transform trf_dockpoint;
	ParticleEmitter par_waveEmitter;
	MovingState state = MovingState.Docked;
	[SerializeField] cscr_BusyTimer bt_timer;
	/// <summary>
	/// Measured from the start of the current wait in Idle, not from the moment the target became
	/// null.
	/// </summary>
	float timeWithoutTarget;

	/// <summary>
	/// Reused by each search: the list is cleared and refilled, and only its first entry is used.
	/// </summary>
	List<cscr_AIUnit> lst_aiTargets = new List<cscr_AIUnit>(20);
	List<cscr_CivilianUnit> lst_civTargets = new List<cscr_CivilianUnit>(4);

	/// <summary>
	/// Index of the next free slot in trf_pirateSpawns; Unload resets it to 0.
	/// </summary>
	int int_piratesSpawned;

	public int int_maxPirates = 2;
	public float flt_fadeTime = 0.3f;

	public Transform _transform { get; private set; }
	public Vector3 WorldPosition { get; private set; }
	/// <summary>
	/// A target counts only while it still has pirates or castaways and lies between the dock's
	/// minimum and maximum range. Unlike the finders, this measures from ab_dock._transform and
	/// also applies the minimum range. A wreck qualifies if it is unclaimed or claimed by this
	/// boat.
	/// </summary>
	bool hasValidTarget
	{
		get
		{
			// can I attack a passing civ?
			if (civ_target
				&& civ_target.RemainingPirates > 0
				&& !civ_target.RubberboatBoarding
				&& cscr_Util.WithinRange(ab_dock._transform.position, civ_target._transform.position, ab_dock.flt_minRange, ab_dock.flt_maxRange))
				return true;

			// can I attack some ship?
			if (ai_target
				&& ai_target.RemainingPirates > 0
				&& !ai_target.RubberboatBoarding
				&& !ai_target.IsDestroyed
				&& !ai_target.IsAboutToDie
				&& ai_target.es_state != EnemyState.Docked
				&& cscr_Util.WithinRange(ab_dock._transform.position, ai_target._transform.position, ab_dock.flt_minRange, ab_dock.flt_maxRange))
				return true;

			if (wrk_target
				&& wrk_target.RemainingCastaways > 0
				&& (!wrk_target.BeingTargeted || ReferenceEquals(wrk_target.TargetedBy, this))
				&& cscr_Util.WithinRange(ab_dock._transform.position, wrk_target._transform.position, ab_dock.flt_minRange, ab_dock.flt_maxRange))
				return true;

			return false;
		}
	}
	public AssaultType Type { get { return AssaultType.Rubberboat; } }
	public int MaxPirates { get { return int_maxPirates; } }
	public cscr_GridObject GridObject { get; private set; }



	/// <summary>
	/// Hands this boat to the assault and rescue components so they can call back into it, such as
	/// TakePirate or Recall.
	/// </summary>
	void Awake()
	{
		_transform = transform;
		GridObject = GetComponent<cscr_GridObject>();
		ascom_assault.ias_assaulter = this;
		recom_rescue.ire_rescuer = this;
		cscr_ObjectCache.Instance.RegisterRubberboat(this);
	}
	/// <summary>
	/// Waits frame by frame until the path manager exists, then assigns the zodiac grid to the
	/// mover and sets the rescue range to start at the dock anchor with the dock's maximum range.
	/// </summary>
	IEnumerator Start()
	{
		while (cscr_PathManager.Instance == null) yield return null;
		GridObject.Mover.grid = cscr_PathManager.Instance.grid_zodiacs;

		recom_rescue.trf_rangeStart = ab_dock.anchorPosition.transform;
		recom_rescue.flt_range = ab_dock.flt_maxRange;
	}
	/// <summary>
	/// Releases any claims so other boats' searches can pick these targets again.
	/// </summary>
	void OnDestroy()
	{
		cscr_ObjectCache.Instance.UnregisterRubberboat(this);
		FreeAITarget();
		FreeCivTarget();
		FreeWreck();
	}
	void Update()
	{
		if (cscr_Flags.Paused) return;

		// Waves are emitted when either horizontal velocity component reaches 0.5. For example, a
		// velocity of (0.3, 0, 0.6) emits, and (0.3, 0, 0.4) stops emission.
		if (par_waveEmitter != null)
		{
			var vel = GridObject.Mover.Velocity;
			if (Mathf.Abs(vel.x) < 0.5f && Mathf.Abs(vel.z) < 0.5f)
			{
				if (par_waveEmitter && par_waveEmitter.emit) par_waveEmitter.emit = false;
			}
			else
			{
				if (par_waveEmitter && !par_waveEmitter.emit) par_waveEmitter.emit = true;
			}
		}

		// When a current target is spent (no pirates, destroyed, about to die or docked, or a
		// wreck with no castaways), all claims are dropped and the state becomes Idle. With target
		// null, the Idle loop's timeout then recalls the boat.
		if ((state == MovingState.Moving || state == MovingState.RescueOrAssault)
			&& ((ai_target && (ai_target.RemainingPirates <= 0 || ai_target.IsDestroyed || ai_target.IsAboutToDie || ai_target.es_state == EnemyState.Docked))
			|| (wrk_target && wrk_target.RemainingCastaways <= 0)
			|| (civ_target && (civ_target.RemainingPirates <= 0 || civ_target.IsDestroyed))))
		{
			FreeAITarget();
			FreeCivTarget();
			FreeWreck();
			target = null;
			ai_target = null;
			civ_target = null;
			wrk_target = null;

			state = MovingState.Idle;
		}

		// The height is zeroed so the path is planned on the water plane. Once the boat is
		// undocked with no target, its own height is pinned to 0.
		if (target)
		{
			var pos = target.position;
			pos.y = 0;
			GridObject.Mover.SetPathTo(pos);
		}
		else if (state >= MovingState.Idle)
		{
			var pos = _transform.position;
			pos.y = 0;
			_transform.position = pos;
		}
	}
	void LateUpdate()
	{
		// Cached after every Update, so other objects read the position the boat ended the frame
		// at.
		WorldPosition = _transform.position;
	}
	/// <summary>
	/// Each enable hides the marines, resets the rotation, keeps any rigidbody kinematic with its
	/// tilt frozen, and starts a fresh Idle loop.
	/// </summary>
	void OnEnable()
	{
		par_waveEmitter = gameObject.GetComponentInChildren<ParticleEmitter>();

		foreach (Transform item in trf_marines)
			item.gameObject.SetActive(false);

		_transform.localRotation = Quaternion.identity;

		if (GetComponent<Rigidbody>())
		{
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		}
		StartCoroutine(Idle());
	}
	/// <summary>
	/// Each pass of the outer loop releases old claims, waits out any unload, and clears all
	/// targets. It then searches: the first check is immediate, and later checks come once per
	/// second. When a search finds a target, it claims it and awaits the whole trip before
	/// re-testing hasValidTarget.
	/// </summary>
	IEnumerator Idle()
	{
		state = MovingState.Docked;

		while (true)
		{
			yield return null;
			FreeAITarget();
			FreeCivTarget();
			FreeWreck();
			while (state == MovingState.Unloading) yield return null;
			ai_target = null;
			wrk_target = null;
			civ_target = null;
			var firstCheck = true;
			while (!hasValidTarget)
			{
				if (!firstCheck)
					yield return new WaitForSeconds(1f);
				firstCheck = false;

				// While paused, the loop waits a frame and retries. Because firstCheck is already
				// false, that retry also waits a full second.
				if (cscr_Flags.Paused) { yield return null; continue; }

				// first target is civilian units:
				civ_target = FindCivTarget();
				if (civ_target)
				{
					// Setting this flag makes the other boats' searches skip this unit.
					civ_target.RubberboatTargeting = true;
					yield return StartCoroutine(MoveToCivilian());
				}
				// afterwards it's ai:
				else
				{
					ai_target = FindAITarget();
					if (ai_target)
					{
						ai_target.RubberboatTargeting = true;
						yield return StartCoroutine(MoveToAITarget());
					}
					// then check if there are castaways:
					else
					{
						wrk_target = recom_rescue.FindTarget();
						if (wrk_target) yield return StartCoroutine(MoveToWreck());
					}
				}
			}
			if (!hasValidTarget) { yield return null; continue; }

			float startTime = Time.time;
			// This phase keeps going while the boat is out or busy, and ends once Unload sets the
			// state back to Docked.
			while (state >= MovingState.Idle)
			{
				yield return null;
				// no target left (e.g.: all pirates have been released)
				if (target == null)
				{
					timeWithoutTarget = Time.time - startTime;
					if (timeWithoutTarget >= noTargetTime)
					{
						Debug.Log("Time without target passed", this);
						yield return StartCoroutine(Recall());
						break;
					}
				}
			}
		}
	}
	IEnumerator MoveToCivilian()
	{
		if (!civ_target) yield break;
		yield return StartCoroutine(TakeOff());
		// The target can vanish during the takeoff fade. In that case the boat is left undocked
		// and Idle, so the Idle loop's timeout recalls it.
		if (!civ_target) { state = MovingState.Idle; yield break; }

		var dockpoint = civ_target.RescueDockpoint(gameObject);
		// If the civilian offers no dockpoint, the trip ends here with the boat undocked and
		// Moving.
		if (dockpoint != null)
		{
			trf_dockpoint = dockpoint.transform;
			yield return StartCoroutine(CruiseTo(trf_dockpoint.transform));
			yield return StartCoroutine(ArrivedCivTarget());
		}
	}
	IEnumerator MoveToAITarget()
	{
		if (!ai_target) yield break;
		yield return StartCoroutine(TakeOff());
		if (!ai_target) { state = MovingState.Idle; yield break; }
		// The first cruise reaches the ship. ArrivedNearTarget then claims it, stops its engine,
		// and cruises again to its now stationary position.
		yield return StartCoroutine(CruiseTo(ai_target._transform));
		yield return StartCoroutine(ArrivedNearTarget());
	}
	IEnumerator MoveToWreck()
	{
		if (!wrk_target) yield break;
		// The claim is set before takeoff so that hasValidTarget accepts this wreck and rejects it
		// for other boats.
		wrk_target.TargetedBy = this;
		yield return StartCoroutine(TakeOff());
		if (!wrk_target) { state = MovingState.Idle; yield break; }

		yield return StartCoroutine(CruiseTo(wrk_target._transform));
		yield return StartCoroutine(ArrivedWreck());
	}
	/// <summary>
	/// This only runs from Docked. It fades the marines in, waits for the fade, detaches the boat
	/// from the dock, flattens its height and enables the mover.
	/// </summary>
	public IEnumerator TakeOff()
	{
		if (state > MovingState.Docked) yield break;

		state = MovingState.Undocking;
		foreach (Transform marine in trf_marines)
		{
			marine.gameObject.SetActive(true);
			cscr_Util.Fade(marine.gameObject, true, flt_fadeTime, true, false);
		}
		yield return new WaitForSeconds(flt_fadeTime);

		while (cscr_Flags.Paused) yield return null;

		_transform.parent = null;
		var pos = _transform.position;
		pos.y = 0;
		_transform.position = pos;

		GridObject.Mover.CanMove = true;
		state = MovingState.Moving;
	}
	IEnumerator ArrivedWreck()
	{
		if (!target || !wrk_target) yield break;

		state = MovingState.RescueOrAssault;
		target = null;
		yield return StartCoroutine(Rescue(wrk_target));
	}
	IEnumerator ArrivedNearTarget()
	{
		if (!target || !ai_target) yield break;

		ai_target.RB_AssaultedBy = this;
		ai_target.StopEngine();

		yield return StartCoroutine(CruiseTo(ai_target._transform));
		yield return StartCoroutine(ArrivedTarget());
	}
	IEnumerator ArrivedTarget()
	{
		if (!target || !ai_target) yield break;

		state = MovingState.RescueOrAssault;
		target = null;
		yield return StartCoroutine(AssaultTarget());
	}
	/// <summary>
	/// The Updated handler raises a flag so the path is re-planned to the destination's current
	/// position, which lets the boat follow moving targets. The Arrived handler ends the loop. If
	/// the destination is destroyed, the loop breaks at the next update. Both handlers are removed
	/// afterwards so repeated cruises do not stack them.
	/// </summary>
	IEnumerator CruiseTo(Transform destination)
	{
		if (!destination) yield break;
		while (cscr_Flags.Paused) yield return null;

		GridObject.Mover.CanMove = true;
		state = MovingState.Moving;
		target = destination;

		var doUpdate = false;
		cscr_MovingGridObject.AfterUpdate afterUpdate = () => doUpdate = true;
		GridObject.Mover.Updated += afterUpdate;

		var arrived = false;
		cscr_MovingGridObject.OnArrived onArrived = () => arrived = true;
		GridObject.Mover.Arrived += onArrived;

		GridObject.Mover.SetPathTo(destination.position);
		while (!arrived)
		{
			if (doUpdate)
			{
				if (!destination) break;
				GridObject.Mover.SetPathTo(destination.position);
				doUpdate = false;
			}

			yield return null;
		}

		GridObject.Mover.Updated -= afterUpdate;
		GridObject.Mover.Arrived -= onArrived;
	}
	IEnumerator AssaultTarget()
	{
		state = MovingState.RescueOrAssault;
		ai_target.RB_AssaultedBy = this;

		if (ai_target.RemainingPirates > 0)
		{
			// deal with large ship
			if (ai_target.bool_isMotherShip)
			{
				ascom_assault.bool_fadeAnimations = true;
				// The animation side comes from the boat's x in the ship's local space. For
				// example, a local x of -2 gives index 0, and a local x of 1.5 gives index 1.
				ascom_assault.int_animationIndex = ai_target._transform.InverseTransformPoint(_transform.position).x < 0 ? 0 : 1;
				ascom_assault.trf_animationHandle = ai_target.trf_animationHandle;
				yield return StartCoroutine(ascom_assault.AssaultLargeShip(ai_target));
				ascom_assault.bool_fadeAnimations = false;
				ascom_assault.int_animationIndex = -1;
				ascom_assault.trf_animationHandle = null;
				FreeAITarget();
			}
			// small ship
			else if (!ai_target.bool_isMotherShip)
			{
				// The busy timer runs alongside the assault and is not awaited.
				StartCoroutine(bt_timer.WaitForSeconds(flt_assaultTimeSmall));
				yield return StartCoroutine(ascom_assault.AssaultSmallShip(ai_target));
				FreeAITarget();
			}
		}

		// The boat recalls after the assault whether or not any pirates were left to take.
		state = MovingState.Moving;
		yield return StartCoroutine(Recall());
	}
	IEnumerator ArrivedCivTarget()
	{
		if (!civ_target) yield break;

		state = MovingState.RescueOrAssault;
		target = null;

		if (trf_dockpoint == null) yield break;

		GridObject.Mover.Stop();
		// The boat is parented to the dockpoint so it rides along with the civilian while
		// boarding. Recall detaches it again.
		_transform.parent = trf_dockpoint;
		_transform.position = trf_dockpoint.position;
		_transform.localRotation = trf_dockpoint.localRotation;
		_transform.rotation = trf_dockpoint.rotation;

		// The civilian is looked up two levels above the dockpoint, not taken from civ_target.
		yield return StartCoroutine(RescueCivilian(trf_dockpoint.parent.parent.GetComponent<cscr_CivilianUnit>()));
	}
	IEnumerator RescueCivilian(cscr_CivilianUnit civilian)
	{
		while (cscr_Flags.Paused) yield return null;

		state = MovingState.RescueOrAssault;
		civ_target.RB_AssaultedBy = this;

		ascom_assault.bool_fadeAnimations = true;
		// This uses the same side rule as a large-ship assault: negative local x picks animation
		// 0, anything else picks 1.
		ascom_assault.int_animationIndex = civ_target._transform.InverseTransformPoint(_transform.position).x < 0 ? 0 : 1;
		ascom_assault.trf_animationHandle = civ_target.trf_animationHandle;

		yield return StartCoroutine(ascom_assault.AssaultLargeShip(civilian));

		ascom_assault.bool_fadeAnimations = false;
		ascom_assault.int_animationIndex = -1;
		ascom_assault.trf_animationHandle = null;

		// The civilian is held for 3 seconds before moving on after the boarding.
		civilian.DelayForMovement = 3f;
		
		FreeCivTarget();
		state = MovingState.Moving;
		yield return StartCoroutine(Recall());
	}
	IEnumerator Rescue(cscr_Wreck wreck)
	{
		yield return StartCoroutine(recom_rescue.Rescue(wreck));
		yield return StartCoroutine(Recall());
	}
	/// <summary>
	/// This releases the AI and civilian claims but not the wreck claim, which the Idle loop frees
	/// on its next pass. Clearing the parent frees the boat from a civilian dockpoint before it
	/// cruises home.
	/// </summary>
	public IEnumerator Recall()
	{
		while (cscr_Flags.Paused) yield return null;

		FreeAITarget();
		FreeCivTarget();
		target = null;
		trf_dockpoint = null;
		_transform.parent = null;
		GridObject.Mover.CanMove = true;
		yield return StartCoroutine(CruiseTo(ab_dock._transform));
		yield return StartCoroutine(ArrivedHome());
	}
	IEnumerator ArrivedHome()
	{
		target = null;
		// The boat snaps to the dock origin with the anchor's rotation, whatever its approach
		// angle.
		_transform.parent = ab_dock._transform;
		_transform.localRotation = ab_dock.anchorPosition.transform.localRotation;
		_transform.localPosition = Vector3.zero;

		GridObject.Mover.Stop();

		yield return StartCoroutine(Unload());
	}
	public IEnumerator Unload()
	{
		// The busy timer spans both fades plus the assault component's fade time. For example,
		// with flt_fadeTime at 0.3 it is 0.6 plus flt_guysFadeTime.
		StartCoroutine(bt_timer.WaitForSeconds(flt_fadeTime + flt_fadeTime + ascom_assault.flt_guysFadeTime));

		while (cscr_Flags.Paused) yield return null;
		state = MovingState.Unloading;

		foreach (Transform marine in trf_marines)
			cscr_Util.Fade(marine.gameObject, false, flt_fadeTime, true, false);
		yield return new WaitForSeconds(flt_fadeTime);

		while (cscr_Flags.Paused) yield return null;

		// Pirates held by either component fade out; null entries are skipped.
		foreach (cscr_Pirate pirate in recom_rescue.arr_pirates)
		{
			if (!pirate) continue;
			cscr_Util.Fade(pirate.gameObject, false, flt_fadeTime, true, true);
		}
		foreach (cscr_Pirate pirate in ascom_assault.arr_capturedPirates)
		{
			if (!pirate) continue;
			cscr_Util.Fade(pirate.gameObject, false, flt_fadeTime, true, true);
		}
		yield return new WaitForSeconds(flt_fadeTime);

		yield return StartCoroutine(ascom_assault.Unload());
		ascom_assault.ClearPirates();
		recom_rescue.ClearPirates();
		// Clearing both components and the slot counter readies the boat for the next trip.
		// Setting Docked then releases the Idle loop and allows TakeOff.
		int_piratesSpawned = 0;

		state = MovingState.Docked;

		yield break;
	}
	public IEnumerator MoveToNextCastaway(cscr_Wreck wreck)
	{
		yield break;
	}

	private cscr_CivilianUnit FindCivTarget()
	{
		FindCivTargetsInRange();
		// The first match in the cache's order wins; no distance ranking is done.
		return lst_civTargets.Count > 0 ? lst_civTargets[0] : null;
	}
	void FindCivTargetsInRange()
	{
		lst_civTargets.Clear();
		var allUnits = cscr_ObjectCache.Instance.roc_civUnits;
		foreach (var item in allUnits)
		{
			// Distance is measured on the flat plane from the dock anchor against the maximum
			// range only.
			if (cscr_Util.WithinRange(ab_dock.anchorPosition.transform.position.ToFlat2D(), item._transform.position.ToFlat2D(),
				ab_dock.flt_maxRange)
				&& item.RemainingPirates > 0
				&& !item.RubberboatBoarding
				&& !item.RubberboatTargeting)
				lst_civTargets.Add(item);
		}
	}
	private cscr_AIUnit FindAITarget()
	{
		FindAITargetsInRange();
		return lst_aiTargets.Count > 0 ? lst_aiTargets[0] : null;
	}
	void FindAITargetsInRange()
	{
		lst_aiTargets.Clear();
		var allAIUnits = cscr_ObjectCache.Instance.roc_aiUnits;
		foreach (var item in allAIUnits)
		{
			// Ships that are docking are skipped here too, as well as inactive objects and ships
			// that are destroyed or about to die.
			if (item && !item.IsDestroyed
				&& item.gameObject.activeSelf
				&& !item.IsAboutToDie
				&& item.es_state != EnemyState.Docked
				&& item.es_state != EnemyState.Docking
				&& !item.RubberboatBoarding
			    && !item.RubberboatTargeting
				&& cscr_Util.WithinRange(ab_dock.anchorPosition.transform.position.ToFlat2D(), item._transform.position.ToFlat2D(),
				ab_dock.flt_maxRange))
				lst_aiTargets.Add(item);
		}
	}
	void FreeAITarget()
	{
		// When this boat is the assaulter, both the assault link and the targeting claim are
		// cleared.
		if (ai_target && ai_target.RB_AssaultedBy == this)
		{
			ai_target.RB_AssaultedBy = null;
			ai_target.RubberboatTargeting = false;
		}
		// A target no boat boards yet was only claimed for the trip out, so that claim goes too.
		else if (ai_target && !ai_target.RubberboatBoarding)
			ai_target.RubberboatTargeting = false;
	}
	void FreeCivTarget()
	{
		if (civ_target && civ_target.RB_AssaultedBy == this)
		{
			civ_target.RB_AssaultedBy = null;
			civ_target.RubberboatTargeting = false;
		}
		else if (civ_target && !civ_target.RubberboatBoarding)
			civ_target.RubberboatTargeting = false;
	}
	public void FreeWreck()
	{
		// The claim is cleared only if this boat holds it, so another boat's claim is never
		// removed.
		if (wrk_target && object.ReferenceEquals(wrk_target.TargetedBy, this))
			wrk_target.TargetedBy = null;
	}
	public IEnumerator TakePirates(cscr_Pirate[] pirates)
	{
		yield return StartCoroutine(TakePirates(pirates, null));
	}
	/// <summary>
	/// All pirates fade out over one second. Each one is then parented to the next free slot,
	/// surrendered, reset to the slot's origin and faded in. After another second, the callback
	/// receives false.
	/// </summary>
	public IEnumerator TakePirates(cscr_Pirate[] pirates, System.Action<bool> destroyPirates)
	{
		foreach (cscr_Pirate pirate in pirates)
		{
			if (!pirate) continue;
			cscr_Util.Fade(pirate.gameObject, false, 1f, true);
		}
		yield return new WaitForSeconds(1f);

		for (int i = 0; i < pirates.Length; i++)
		{
			if (i < int_piratesSpawned) break;

			var pirate = pirates[i];
			if (!pirate) continue;

			pirate._transform.parent = trf_pirateSpawns[int_piratesSpawned++];
			pirate.Surrender();
			pirate._transform.localPosition = Vector3.zero;
			pirate._transform.localRotation = Quaternion.identity;
			cscr_Util.Fade(pirate.gameObject, true, 1f);
		}
		yield return new WaitForSeconds(1f);
		if (destroyPirates != null) destroyPirates(false);
		yield break;
	}
	/// <summary>
	/// A fadeTime of zero or less skips both fades but still waits its absolute value twice; for
	/// example, -0.5 waits 0.5 seconds before and after, with no fading.
	/// </summary>
	public IEnumerator TakePirate(cscr_Pirate pirate, float fadeTime = 1f, System.Action<bool, cscr_Pirate> destroyPirate = null)
	{
		if (!pirate) yield break;

		if (fadeTime > 0)
			cscr_Util.Fade(pirate.gameObject, false, fadeTime, true, false);
		yield return new WaitForSeconds(Mathf.Abs(fadeTime));

		// what if he died in the meantime?
		bool take = int_piratesSpawned < trf_pirateSpawns.Length;
		// When all slots are full or the pirate is gone, nothing is parented, but the callback
		// still runs with false after the second wait.
		if (take && pirate)
		{
			pirate._transform.parent = trf_pirateSpawns[int_piratesSpawned++];
			pirate.Surrender();
			pirate._transform.localPosition = Vector3.zero;
			pirate._transform.localRotation = Quaternion.identity;

			if (fadeTime > 0)
				cscr_Util.Fade(pirate.gameObject, true, fadeTime);
		}

		yield return new WaitForSeconds(Mathf.Abs(fadeTime));
		if (destroyPirate != null) destroyPirate(false, pirate);

		yield break;
	}
}
