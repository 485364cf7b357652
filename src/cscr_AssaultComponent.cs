using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//this component is used for assaulting an enemy ship
//the equipment ZOrder is used to determin what needs to be
//loaded for assault to work.
public class cscr_AssaultComponent : cscr_EquipmentComponent
{
    /// <summary>
    /// Size of the captured-pirates array; Update and both assault routines rebuild the array when
    /// this changes, so an upgrade takes effect on the next frame or assault.
    /// </summary>
    public int int_maxCaptives = 3;

    //animation info

    public Transform[] trf_pt1_FadingObjectsLarge;
    public Transform[] trf_pt2_FadingObjectsLarge;

    public Transform[] trf_pt1_FadingObjectsSmall;
    public Transform[] trf_pt2_FadingObjectsSmall;

    public Transform[] trf_pt2_LiftedPiratesSmall;
    public Transform[] trf_pt3_FadingObjectsSmall;

    public AudioClip ac_shouting;

	//This is used for animation fading
	public float flt_guysFadeTime = 2.5f;
	public float flt_pirateFadeTime = 0.5f;

    /// <summary>
    /// When null, AssaultSmallShip plays nothing and AssaultLargeShip fails on its first
    /// TakePirates call, so only playable assault ships should leave this unset.
    /// </summary>
    public IAssaulter ias_assaulter;

    //current assault target
    [HideInInspector]
    public cscr_Unit un_target;

    public cscr_Unit CurrentTarget
    {
        get
        {
            return un_target;
        }
    }

    /// <summary>
    /// Counts every surrender, civilians included, and is reset only by ClearPirates; both assault
    /// loops stop once it reaches int_maxCaptives.
    /// </summary>
    [HideInInspector]
    public int int_currentPiratesAboard;
    public cscr_Pirate[] arr_capturedPirates { get; private set; }

    public Transform _transform { get; protected set; }

    [NonSerialized]
    public Transform trf_animationHandle;


    /// <summary>
    /// When set, every load and unload waits exactly 1 second instead of the fade time passed in,
    /// and stage 4 no longer unloads right after playing.
    /// </summary>
    [NonSerialized]
    public bool bool_fadeAnimations;

    /// <summary>
    /// A value of 0 or more forces every stage onto this one animation, skips waiting for it to
    /// finish, and only unloads it when a final fade is requested.
    /// </summary>
    [NonSerialized]
    public int int_animationIndex = -1;

    protected override void Awake()
    {
		base.Awake();
		_transform = transform;
    }

	void Update()
    {
        // Keeps the array length equal to int_maxCaptives after an upgrade; a rebuilt array drops
        // any references it held.
        if (arr_capturedPirates == null || arr_capturedPirates.Length != int_maxCaptives)
        {
            arr_capturedPirates = new cscr_Pirate[int_maxCaptives];
        }
    }

	#region Assaulting

    //assault a small ship
    public IEnumerator AssaultSmallShip(cscr_AIUnit target)
    {
        //only fill up if we are on a playable assault ship
        if (ias_assaulter != null && (arr_capturedPirates == null || arr_capturedPirates.Length != int_maxCaptives))
        {
            arr_capturedPirates = new cscr_Pirate[int_maxCaptives];
        }
        else//otherwise just clear the captured pirates
        {
            if (arr_capturedPirates != null)
            {
                Array.Clear(arr_capturedPirates, 0, arr_capturedPirates.Length);
            }
        }

        //animation
        while (target && ias_assaulter != null && int_currentPiratesAboard < int_maxCaptives && target.RemainingPirates > 0)
        {
            target.StopEngine(0f);

            //Unload element 0
            yield return StartCoroutine(DefaultUnLoadAnimation(0, 0f));

            yield return StartCoroutine(DefaultLoadAnimation(2, 0f));

            //play stage 2
            yield return StartCoroutine(DefaultPlayAnimation(2, false));

            // Stops once the hold is full, as the large-ship loop does; empty slots are null and
            // are skipped both here and in CapturePirate.
            for (int a = 0; a < arr_capturedPirates.Length; a++)
            {
                if (int_currentPiratesAboard >= int_maxCaptives)
                {
                    break;
                }

                arr_capturedPirates[a] = SurrenderPirate(target);

                var pirate = arr_capturedPirates[a];
                if (pirate == null)
                {
                    continue;    
                }

                // There may be fewer lifted-pirate models than captive slots; extra captives get
                // no lifted model.
                if (a < trf_pt2_LiftedPiratesSmall.Length)
                {
                    var liftedPirate = trf_pt2_LiftedPiratesSmall[a];
                    liftedPirate.GetComponent<Renderer>().material = pirate.OrginalMaterial;
                    liftedPirate.gameObject.SetActive(true);
                    cscr_Util.Fade(liftedPirate.gameObject, true, 0f, true);
                }
            }

            //wait till paused
            while (cscr_Flags.Paused)
            {
                yield return null;
            }

            //create the pirates a little after animation was played 
            foreach (var pir in arr_capturedPirates)
            {
                CapturePirate(pir, true);
            }

            yield return new WaitForSeconds(1f);

            #region Kill the remaining pirates if there is no one else to capture

            // Once the last pirate has surrendered, whoever is left aboard is killed so the target
            // cannot keep fighting.
            if (target.RemainingPirates <= 0)
            {
                target.KillPirates();
            }

            #endregion

            yield return StartCoroutine(DefaultLoadAnimation(3, 1f));

            //wait stage 3 fade
            while (isFading(3))
            {
                yield return null;
            }

            //unload stage 2
            yield return StartCoroutine(DefaultUnLoadAnimation(2, 0f));

            //play stage 3
            yield return StartCoroutine(DefaultPlayAnimation(3, false));

            bool didFade = false;

            // Fades out every lifted model, including ones never shown this pass; didFade is true
            // whenever the array is not empty.
            foreach (var liftedPirate in trf_pt2_LiftedPiratesSmall)
            {
                didFade = true;
                liftedPirate.gameObject.SetActive(true);
                cscr_Util.Fade(liftedPirate.gameObject, false, flt_pirateFadeTime, true);
            }

            //If there is no assaulter, finish after fading
            if (ias_assaulter == null)
            {
                yield break;
            }
            //Finish assault
            yield return StartCoroutine(ias_assaulter.TakePirates(arr_capturedPirates));

            if (didFade)
            {
                yield return new WaitForSeconds(flt_pirateFadeTime);
            }

            while (cscr_Flags.Paused)
            {
                yield return null;
            }

            //Unload stage 3
            yield return StartCoroutine(DefaultUnLoadAnimation(3, 0f, true));

            //Load stage 4
            yield return StartCoroutine(DefaultLoadAnimation(4, 0f));

            //play stage 4
            yield return StartCoroutine(DefaultPlayAnimation(4, true));

            yield return StartCoroutine(DefaultLoadAnimation(0, 0f));
        }

        yield return null;
    }

    //assault a large ship
    public IEnumerator AssaultLargeShip(cscr_Unit target)
    {
        //only fill up if we are on a playable assault ship
        if (ias_assaulter != null && (arr_capturedPirates == null || arr_capturedPirates.Length != int_maxCaptives))
        {
            arr_capturedPirates = new cscr_Pirate[int_maxCaptives];
        }
        else//otherwise just clear the captured pirates
        {
            if (arr_capturedPirates != null)
            {
                Array.Clear(arr_capturedPirates, 0, arr_capturedPirates.Length);
            }
        }

        // Unlike the small-ship loop, this one does not check ias_assaulter, so TakePirates below
        // must have an assaulter to call.
        while (target && int_currentPiratesAboard < int_maxCaptives && target.RemainingPirates > 0)
        {
            //animation
            target.StopEngine(0f);

            yield return StartCoroutine(DefaultLoadAnimation(0, 0f));

            //play stage 1
            yield return StartCoroutine(DefaultPlayAnimation(0, false));

            //play a "shouting" sound
            if (ac_shouting)
            {
				cscr_AudioManager.Instance.PlayClipAtPoint(ac_shouting, _transform.position, 1f, 80f);
            }

            for (int a = 0; a < arr_capturedPirates.Length; a++)
            {
                // A civilian ship can fill the hold partway through the array, because civilians
                // also add to int_currentPiratesAboard.
                if (int_currentPiratesAboard >= int_maxCaptives)
                {
                    break;
                }

                arr_capturedPirates[a] = SurrenderPirate(target);
            }
            //animation
            yield return StartCoroutine(DefaultUnLoadAnimation(0, 0f));

            yield return StartCoroutine(DefaultLoadAnimation(1, 0f));

            //play stage 2
            yield return StartCoroutine(DefaultPlayAnimation(1, false));

            yield return StartCoroutine(DefaultUnLoadAnimation(1, 1f, true));

            //create the pirates a little after animation was played 
            foreach (var pir in arr_capturedPirates)
            {

                // Pirates taken off a civilian ship give no merit.
                CapturePirate(pir, !(target is cscr_CivilianUnit));
            }

            bool didFade = false;

            foreach (var trf in trf_pt2_FadingObjectsLarge)
            {
                didFade = true;
                trf.gameObject.SetActive(true);
                cscr_Util.Fade(trf.gameObject, false, 1f, true);
            }

            if (didFade)
            {
                yield return new WaitForSeconds(1f);
            }

            yield return StartCoroutine(ias_assaulter.TakePirates(arr_capturedPirates));
        }

        //Make the civilian ship move on again
        if (target)
        {
            var civUnit = target as cscr_CivilianUnit;
            if (civUnit != null)
            {
                civUnit.DelayForMovement = 3f;
                civUnit.State = Civ_State.Default;
            }
        }

        yield return null;
    }

    #endregion

    #region Helpers

    private IEnumerator DefaultLoadAnimation(int index, float fadeTime)
    {
        // When fading is forced, both the fade and the wait take 1 second, whatever fadeTime was
        // passed in.
        var time = bool_fadeAnimations ? 1f : fadeTime;
        LoadAnimation((int_animationIndex >= 0) ? int_animationIndex : index, time, trf_animationHandle);
        yield return new WaitForSeconds(time);
    }

    private IEnumerator DefaultPlayAnimation(int index, bool unloadImmediately)
    {
        var animationIndex = (int_animationIndex >= 0) ? int_animationIndex : index;
        PlayAnimation(animationIndex, (!bool_fadeAnimations && unloadImmediately), trf_animationHandle);

        // With a fixed animation index there is no waiting, so the stages run back to back on the
        // same clip.
        if (int_animationIndex < 0)
        {
            //wait until we are unpaused and played
            while (cscr_Flags.Paused || isPlaying(animationIndex))
            {
                yield return null;
            }
        }
    }

    private IEnumerator DefaultUnLoadAnimation(int index, float fadeTime, bool finalFade = false)
    {
        var time = bool_fadeAnimations ? 1f : fadeTime;
        if (finalFade || int_animationIndex < 0)
        {
            UnLoadAnimation((int_animationIndex >= 0) ? int_animationIndex : index, time);
        }
        yield return new WaitForSeconds(time);
    }

    #endregion

    public void ClearPirates()
    {
        int_currentPiratesAboard = 0;
        if (arr_capturedPirates != null)
        {
            Array.Clear(arr_capturedPirates, 0, arr_capturedPirates.Length);
        }
    }

    /// <summary>
    /// Returns null when the target has nobody left (index out of range) or gives up a civilian;
    /// only a civilian still takes up a captive slot.
    /// </summary>
    private cscr_Pirate SurrenderPirate(cscr_Unit target)
    {
        cscr_Pirate pirate;
        try
        {
            pirate = target.GetPirate(false);
        }
        catch (IndexOutOfRangeException)
        {
            return null;
        }

        if (pirate == null)//the ship does not have a pirate - just a civilian
        {
            int_currentPiratesAboard++;
            return null;
        }

        //rubberboat attack only causes "mute" pirates
        bool mute = ias_assaulter.Type == AssaultType.Rubberboat;
        pirate.Surrender(mute);

        //Merit
        if (pirate.bool_pirateLeader)
        {
            //This will cause the mission to end
            cscr_Mission.CurrentMission.HasCapturedPirateLeader = true;
        }

        int_currentPiratesAboard++;
        return pirate;
    }

    private void CapturePirate(cscr_Pirate pir, bool gainMerit)
    {
        if (pir == null)
        {
            return;
        }

        // Merit is only added when asked for and an armory exists, but the pirate is still faded in.
        if (gainMerit && cscr_Armory.Instance)
        {
            cscr_Armory.Instance.Merit += pir.int_value;
        }

        //fade them in
        pir.gameObject.SetActive(true);
        // Rubberboat captures pass false for the last fade argument, matching the mute pirates
        // they produce.
        cscr_Util.Fade(pir.gameObject, false, 1f, true, (ias_assaulter.Type != AssaultType.Rubberboat));
    }

    #region UnLoading

    //release all the pirates that this ship has captured
    public IEnumerator Unload()
    {
        // Fades out animation 0 over flt_guysFadeTime and only clears the captives after that
        // wait, so counts stay correct during the fade.
        UnLoadAnimation(0, flt_guysFadeTime);
        yield return new WaitForSeconds(flt_guysFadeTime);
        
        ClearPirates();
        yield return null;
    }

    #endregion

    /// <summary>
    /// Copies only the capture limit and fade times; the animations and the assaulter stay as they
    /// are.
    /// </summary>
    public void UpgradeTo(cscr_AssaultComponent upgrade)
    {
        int_maxCaptives = upgrade.int_maxCaptives;
        flt_guysFadeTime = upgrade.flt_guysFadeTime;
        flt_pirateFadeTime = upgrade.flt_pirateFadeTime;
    }
}
