/*
 * Drives a rescue helicopter that looks for a wreck in range of its helipad, claims it, flies
 * there, moves over a castaway, and has its cscr_RescueComponent pick people up. After each rescue
 * it looks for another wreck unless the component is full. When full, or after waiting too long
 * airborne with nothing found, it flies home, stops its engines and unloads. The wreck claim is
 * kept in wreckTarget.TargetedBy and released by FreeWreck at the start of each search and on
 * destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class cscr_Helicopter_Rescue : cscr_Helicopter, IRescuer
{
	public cscr_RescueComponent recom_rescue;
	/// <summary>
	/// Passed to the rescue component as its simultaneous-castaway count when upgrading.
	/// </summary>
	public int int_maxPirates = 6;

	/// <summary>
	/// Reported as extraRestockTime and waited by Unload.
	/// </summary>
	public float flt_unloadTime = 5f;

	/// <summary>
	/// Wreck currently claimed by this helicopter; cleared at the top of each Idle pass.
	/// </summary>
	private cscr_Wreck wreckTarget;

	/// <summary>
	/// Always true, so the engines are stopped after every trip home.
	/// </summary>
	protected override bool stopEngines
	{
		get { return true; }
	}

	public override float extraRestockTime
	{
		get { return flt_unloadTime; }
	}

	public int MaxPirates
	{
		get { return int_maxPirates; }
	}

	protected override void Awake()
	{
		base.Awake();
		// Links the rescue component back to this helicopter so it can call TakePirates,
		// TakePirate and Unload.
		recom_rescue.ire_rescuer = this;
	}

	protected override IEnumerator Start()
	{
		yield return StartCoroutine(base.Start());

		while (!thp_helipad)
			yield return null;

		// Range is measured from the helipad, so it can only be set once a helipad is assigned.
		recom_rescue.trf_rangeStart = thp_helipad._transform;
		recom_rescue.flt_range = thp_helipad.flt_maxRange;
		recom_rescue.LoadAnimation(0, 0f);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		FreeWreck();
	}

	private void OnEnable()
	{
		StartCoroutine(Idle());
	}

	public IEnumerator Idle()
	{
	    while (true)
	    {
            if (hpm_mode == HelicopterMode.Landed)
                mtr_mainRotor.enabled = false;

            while (!thp_helipad)
                yield return null;

            // Releases any previous claim before searching, so a wreck left behind by a continue
            // is freed.
            FreeWreck();
            wreckTarget = null;
            if (hpm_mode != HelicopterMode.Landed)
                GridObject.Mover.Stop();

            yield return null;

            //Wait until we can find a target
            float startTime = Time.time;
            bool bool_timedOut = false;

            // While landed, the timer is reset every frame, so the timeout only counts while
            // airborne.
            while (!wreckTarget)
            {
                if (hpm_mode == HelicopterMode.Landed)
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

                wreckTarget = FindWreck();

                if (!wreckTarget)
                    yield return new WaitForSeconds(flt_targetSearchInterval);
            }

            if (!bool_timedOut)
            {
                // Marks the wreck as taken by this helicopter; FreeWreck releases only this
                // marker.
                wreckTarget.TargetedBy = this;

                //Movement after target acquisition
                yield return StartCoroutine(TakeOff());

                //Wreck can be captured by another player after taking off, leading to need of a new target
                if (!wreckTarget)
                    continue;

                //Cruise to target
                yield return StartCoroutine(CruiseTo(wreckTarget.Handle, 10f, -1f));

                // Arrival is within a radius of 10 of the wreck's handle.
                GridObject.Mover.Stop();

                if (!wreckTarget)
                    continue;

                //Assist castaways
                yield return StartCoroutine(MoveToNextCastaway(wreckTarget));

                if (!wreckTarget)
                {
                    Debug.Log("No target...", this);
                    continue;
                }

                // Castaways may all have been taken while approaching, in which case the wreck is
                // released and the search restarts.
                if (wreckTarget.RemainingCastaways == 0)
                {
                    FreeWreck();
                    Debug.Log("No castaways remain...", this);
                    continue;
                }

                yield return StartCoroutine(WaitForAltitude());

                yield return StartCoroutine(recom_rescue.Rescue(wreckTarget));

                // With room left, the loop goes back to search instead of flying home.
                if (!recom_rescue.IsFull)
                {
                    continue;
                }
            }

            //Head home
            yield return StartCoroutine(Recall());

            //Capsule collider bug fix
            if (stopEngines)
                StartCoroutine(StopEngine());

            // The rescue component's Unload decides when unloading is finished.
            yield return StartCoroutine(recom_rescue.Unload());
	    }
	}

	/// <summary>
	/// Updates the helipad's range indicator to show whether any wreck is in range.
	/// </summary>
	public cscr_Wreck FindWreck()
	{
		var wreck = recom_rescue.FindTarget();

		if (wreck == null)
		{
			if (thp_helipad.rangeIndicator != null)
				thp_helipad.rangeIndicator.SetInRange(false);

			return null;
		}

		if (thp_helipad.rangeIndicator != null)
			thp_helipad.rangeIndicator.SetInRange();

		return wreck;
	}

	/// <summary>
	/// Starts a 1-second fade-out on every non-null pirate at once, waits 1 second, then lets the
	/// caller destroy them through the callback.
	/// </summary>
	public IEnumerator TakePirates(cscr_Pirate[] pirates, Action<bool> destroyPirates)
	{
		for (int i = 0; i < pirates.Length; ++i)
		{
			var pirate = pirates[i];
			if (!pirate)
				continue;

			cscr_Util.Fade(pirate.gameObject, false, 1f, true);
		}

		yield return new WaitForSeconds(1f);

		if (destroyPirates != null)
			destroyPirates(true);
	}

	public IEnumerator TakePirate(cscr_Pirate pirate, float fadeTime = 1f, Action<bool, cscr_Pirate> destroyPirate = null)
	{
		if (!pirate)
			yield break;

		if (fadeTime > 0f)
			cscr_Util.Fade(pirate.gameObject, false, fadeTime, true);

		// A negative fadeTime skips the fade but still waits its absolute value. For example, -0.5
		// waits 0.5 s with no fade.
		yield return new WaitForSeconds(Mathf.Abs(fadeTime));

		if (destroyPirate != null)
			destroyPirate(true, pirate);
	}

	public IEnumerator Unload()
	{
		yield return new WaitForSeconds(flt_unloadTime);
	}

    /// <summary>
    /// Returns at once when the rescue component is already full.
    /// </summary>
    public IEnumerator MoveToNextCastaway(cscr_Wreck wreck)
    {
        if (recom_rescue.IsFull)
            yield break;

        while(true)
		{
		    cscr_Pirate castaway = wreck.GetCastaway(false);

            if (castaway == null)
		    {
                //No castaway at all ends the search; a destroyed one is waited out.
                if (ReferenceEquals(castaway, null))
                    yield break;

                yield return null;
                continue;
			}

            yield return StartCoroutine(Maneuver(castaway.trf_pickupHandle, null));

		    // Stops once the helicopter is over a castaway that still exists. If that castaway was
		    // destroyed during the maneuver, another one is requested.
		    if (castaway)
		        break;
        }
    }

	public void FreeWreck()
	{
		// Clears the claim only if this helicopter holds it, so another helicopter's claim is
		// never released.
		if (wreckTarget && object.ReferenceEquals(wreckTarget.TargetedBy, this))
			wreckTarget.TargetedBy = null;
	}

	public override void Upgrade()
	{
		base.Upgrade();
		var upgrade = UpgradeTo as cscr_Helicopter_Rescue;
		if (!upgrade)
			return;

		int_maxPirates = upgrade.int_maxPirates;

		//Update RescueComponent
		recom_rescue.flt_range = thp_helipad.flt_maxRange;
		// Keeps the rescue component's range and capacity in step with the upgraded values.
		recom_rescue.int_simultaneousCastaways = int_maxPirates;

		//Upgrade successfully completed
		UpgradeTo = UpgradeTo.UpgradeTo;
	}
}
