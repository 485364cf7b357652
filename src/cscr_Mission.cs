/*
 * Runs a mission's wave schedule and decides when it is won or lost. Start sorts the child
 * cscr_Wave components: Normal waves are queued and sorted by name, Retreat is kept apart, and the
 * two instant types start at once. After StartMission, a coroutine advances mission time and
 * starts each queued wave when its precomputed start time is reached. Every unpaused frame, Update
 * checks each objective (cscr_CivilianUnit) against its lose and win condition, then shows the end
 * screen after a delay. Waves report back through RemainingChanged and WaveComplete, and outside
 * code sets the retreat and capture flags read by the checks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// This script controls waves and stores information about the mission the player is playing
/// </summary>
public sealed class cscr_Mission : MonoBehaviour {

    //serializable variables
    /// <summary>Time before first wave in seconds</summary>
    public int timeBeforeFirstWave = 15;

    public string str_missionName = "Mission1";

    public string[] strarr_objectives = new string[] { "Objective" };

    ///<summary>The objective the player must complete (or not) during the mission</summary>
    public cscr_CivilianUnit[] arr_objectives;

    /// <summary>If true, only show enemy placement on the map when the respective wave is active. Otherwise everything is shown from the start</summary> 
    public bool bool_holdMovementUntilFirstWave = true;

    /// <summary>
    /// Played through cscr_AudioManager each time NextWave starts a queued wave, if one is
    /// assigned.
    /// </summary>
    public AudioClip WaveSpawnSound;

    // mission specific variables
    public List<cscr_Wave> wave_waves { get; private set; } // complete list of waves in this mission
    /// <summary>
    /// Sum of RemainingUnitCount over the active waves, plus the retreat wave when
    /// RetreatWaveActsAsNormalWave is true. It is recomputed only when a Normal wave raises
    /// RemainingChanged.
    /// </summary>
    public int Remaining { get; private set; }

    float currentTime; // the current ingame time
    /// <summary>
    /// Set only by the public NextWave(float). While it is ahead of CurrentTime, the countdown runs
    /// 40 times faster.
    /// </summary>
    float targetTime; // time to be reached asap
    /// <summary>
    /// Waves are added in NextWave in start order and removed only by WaveComplete, so index 0 is
    /// the earliest wave still running.
    /// </summary>
    List<cscr_Wave> arr_activeWaves; // list of active waves

    /// <summary>
    /// NonSerialized, so Unity does not store it: it starts at 0 on every play. It is the index in
    /// wave_waves of the next wave to start.
    /// </summary>
    [System.NonSerialized]
    public int int_currentWave;
    /// <summary>
    /// Set once CountdownNextWave has started every queued wave. The Survive, ProtectTarget and
    /// RescueAllDrownlings checks wait for it.
    /// </summary>
    bool bool_allWavesSpawned;

    float WaveSpawnSpeedMultiplier {
        get
        {
            // Example: with CurrentTime 20 and targetTime 50, each real second adds 40 game
            // seconds, so the 30-second gap closes in 0.75 s.
            return targetTime > CurrentTime ? 40f : 1f;
        }
    }

    /// <summary>Generates a capture value from 0 to 1 that will be the target for the capture value to reach.</summary>
    public float TargetCaptureValue
    {
        get
        {
            // Averages CaptureValue over attackable objectives only. Example: attackable values
            // 0.2 and 0.6 plus one non-attackable objective give 0.4. With no attackable objective
            // the result is 0.
            float f_captureValue = 0f;
            int i_captureObjects = 0;
            foreach (var objective in arr_objectives)
            {
                if (objective.bool_canBeAttacked)
                {
                    f_captureValue += objective.CaptureValue;
                    i_captureObjects++;
                }
            }
            if (i_captureObjects > 0)
            {
                return (f_captureValue / i_captureObjects);
            }

            return 0.0f;
        }
    }

    /// <summary>
    /// This flag and the others with write-only setters below are set from outside and read only by
    /// DefeatedCheck and VictoryCheck.
    /// </summary>
    bool bool_motherShipRetreated;
    public bool MotherShipRetreated
    {
        set { bool_motherShipRetreated = value; }
    }

    bool bool_enemyRetreated;
    public bool EnemyRetreated
    {
        set { bool_enemyRetreated = value; }
    }

    /// <summary>
    /// The last direct child of WaveType.Retreat found in Start. KillFleeingMotherShips,
    /// NoFleeingPirates and SetRemaining with RetreatWaveActsAsNormalWave dereference it, so those
    /// setups need such a child.
    /// </summary>
    cscr_Wave w_retreatWave;
    /// <summary>The wave which is moving the mothership to some destination and calls MotherShipRetreated when it has arrived</summary>
    public cscr_Wave RetreatWave
    {
        get { return w_retreatWave; }
    }

    bool bool_hasCapturedPirateLeader;
    public bool HasCapturedPirateLeader
    {
        set { bool_hasCapturedPirateLeader = value; }
    }

    public cscr_Wave FirstActiveWave
    {
        get
        {
            // Null when no wave is active, including before the first wave and between waves.
            return arr_activeWaves.Count > 0 ? arr_activeWaves[0] : null;
        }
    }

    #region civilian unit explosion
    /// <summary>
    /// Set by MissionEnded and by a passed SurviveTimer objective. Update's default branch adds
    /// time to flt_civUnitExplosionTime only while this is true, and clears it after starting the
    /// end screen. The timer is never reset.
    /// </summary>
    bool bool_civExplosion = false;

    float flt_civUnitExplosionTime;
    #endregion

    /// <summary>returns true if no enemy wave spawned in last 5 seconds</summary>
    public bool CanSpawnBoats
    {
        get
        {
            // bool_justspawned stays true for 5 seconds after each wave start, through the Invoke
            // in NextWave.
            return !bool_justspawned;
        }
    }

    /// <summary>
    /// Moves from BRIEFING_OR_ARMORY or TUTORIAL to BEFORE_FIRST_WAVE in StartMission, to PLAYING
    /// at the first wave, and finally to DEFEATED or VICTORIOUS. The checks in Update stop at
    /// either end state.
    /// </summary>
    MissionState missionState;
    public MissionState MissionState
    {
        get { return missionState; }
    }

    bool bool_justspawned;

    /// <summary>
    /// Guards StartMission so SetupMission and the countdown coroutine run once per mission.
    /// </summary>
    bool missionStarted;

    /// <summary>
    /// When true, SetRemaining adds the retreat wave's remaining units to Remaining.
    /// </summary>
    public bool RetreatWaveActsAsNormalWave
    {
        get
        {
            return bool_retreatWaveActsAsNormalWave;
        }

        set
        {
            bool_retreatWaveActsAsNormalWave = value;
        }
    }

    bool bool_retreatWaveActsAsNormalWave;

    /// <summary>
    /// The first instance to run Awake claims it. OnDestroy clears it only if it still points to
    /// that instance.
    /// </summary>
    public static cscr_Mission CurrentMission
    {
        get;
        private set;
    }

    /// <summary>
    /// Created in Awake as a new top-level GameObject for other code to parent objects under.
    /// </summary>
    public Transform UninstantiatedPiratesContainer
    {
        get { return trf_uninstantiatedPiratesContainer; }
    }

    Transform trf_uninstantiatedPiratesContainer;

    public float CurrentTime
    {
        get
        {
            return currentTime;
        }
        private set
        {
            // Every advance through this setter adds to bonusMerit. Example: going from 10 to 10.5
            // adds 0.5. CountdownNextWave and NextWave write currentTime directly where they must
            // not add.
            bonusMerit += value - currentTime;
            currentTime = value;
        }
    }

    /// <summary>
    /// Game seconds passed through CurrentTime since the last reset. NextWave turns it into merit
    /// when a wave was reached by fast-forwarding.
    /// </summary>
    float bonusMerit;

    /// <summary>
    /// Creates the lists and the container in Awake, so they exist before any Start, including this
    /// object's own, reads them.
    /// </summary>
    void Awake()
    {
        
        
        

        if (CurrentMission == null) {
            CurrentMission = this;
        }

        // Clears wave state shared across instances before this mission's waves start using it.
        cscr_Wave.ClearActiveUnits();

        trf_uninstantiatedPiratesContainer = new GameObject("UninstantiatedPiratesContainer").transform;

        wave_waves = new List<cscr_Wave>();
        arr_activeWaves = new List<cscr_Wave>();

        cscr_Util.CameraBlur(false);
        missionStarted = false;
    }

    void Start()
    {
        // Records only the last played level here. Full progress is saved on victory.
        SaveLevel(lastPlayedOnly: true);

        // Iterates direct children only. Children without a cscr_Wave are skipped.
        foreach (Transform T in transform)
        {
            cscr_Wave Wave = T.GetComponent<cscr_Wave>();
            if (!Wave) continue;

            switch (Wave.waveType)
            {
                case WaveType.Normal:
                    wave_waves.Add(Wave);
                    break;

                case WaveType.InstantMoveWhenSeenByPlayerShip:
                    // Each unit is set hidden with a 120 detection radius. bool_goToRandomPos is
                    // cleared inside the loop, so a wave with no units keeps its own setting.
                    foreach (var unit in Wave.units)
                    {
                        unit.es_state = EnemyState.Hide;
                        unit.flt_detectionRadius = 120f;
                        Wave.bool_goToRandomPos = false;
                    }
                    Wave.StartWave();
                    break;

                case WaveType.InstantFleeing:
                    Wave.StartWave();
                    break;

                case WaveType.Retreat:
                    w_retreatWave = Wave;
                    break;
            }
        }

        //sort all waves by name
        wave_waves.Sort((wave1, wave2) =>
        {
            // string.CompareTo compares by culture, character by character: "Wave10" sorts before
            // "Wave2". Numbered names need the same number of digits to start in order.
            return wave1.name.CompareTo(wave2.name);
        });

        if (arr_objectives.Length <= 0)
        {
            Debug.LogWarning("objective not defined for: " + gameObject.name, gameObject);
        }

        foreach (cscr_Wave wave in wave_waves)
        {
            // Only queued Normal waves are subscribed. OnDestroy unsubscribes the same list.
            wave.RemainingChanged += SetRemaining;
        }

        foreach (cscr_CivilianUnit civUnit in arr_objectives)
        {
            // Stops every objective's engine at once. NextWave sets FirstWaveStarted on them when
            // the first wave begins.
            civUnit.StopEngine(stoptime: 0.0f);
        }

        cscr_Util.MissionStarted();
    }
    
    public event System.Action UpdateReferences;

    /// <summary>
    /// Unity calls this in the editor when inspector values change. It forwards the change to
    /// UpdateReferences subscribers.
    /// </summary>
    void OnValidate()
    {
        if (UpdateReferences != null)
            UpdateReferences();
    }

    void OnDestroy()
    {
        if (wave_waves != null)
        {
            foreach (cscr_Wave wave in wave_waves)
            {
                // Unity's bool conversion is false for destroyed components, so waves torn down
                // first are skipped.
                if (wave)
                {
                    wave.RemainingChanged -= SetRemaining;
                }
            }
        }

        if (CurrentMission == this)
            CurrentMission = null;
    }

    void Update()
    {
        // While paused, no win or loss is checked and the explosion timer does not advance.
        if (cscr_Flags.Paused) return;

        switch (missionState)
        {
            // Win and loss are checked only before and during the waves. Once VICTORIOUS or
            // DEFEATED is set, the checks stop, so the end screen is started only once through
            // this path; a loss found in this frame skips the victory check.
            case MissionState.BEFORE_FIRST_WAVE:
            case MissionState.PLAYING:
                DefeatedCheck();
                if (missionState != MissionState.DEFEATED)
                    VictoryCheck();
                break;

            default:
                if (!bool_civExplosion)
                    break;
                flt_civUnitExplosionTime += Time.deltaTime;
                // Starts the end-screen coroutine once, 5 seconds in. It does nothing unless the
                // state is VICTORIOUS or DEFEATED.
                if (flt_civUnitExplosionTime >= cscr_OptionsStatic.flt_civUnitExplosionTime)
                {
                    StartCoroutine(ShowEndScreen(reason: "You destroyed the target."));
                    bool_civExplosion = false;
                }
                break;
        }
    }

    /// <summary>
    /// Handler for each Normal wave's RemainingChanged. It reads only active waves, so waves not
    /// started yet or already completed add nothing.
    /// </summary>
    void SetRemaining()
    {
        int sum = 0;
        foreach (var wave in arr_activeWaves)
        {
            sum += wave.RemainingUnitCount;
        }

        Remaining = sum;

        if (bool_retreatWaveActsAsNormalWave)
            Remaining += w_retreatWave.RemainingUnitCount;
    }

    /// <summary>
    /// Changes the state only from BRIEFING_OR_ARMORY, but always reruns SetupMission. It does not
    /// start the countdown. StartMission does that.
    /// </summary>
    public void StartTutorial()
    {
        if (missionState == MissionState.BRIEFING_OR_ARMORY)
        {
            missionState = MissionState.TUTORIAL;
        }

        SetupMission();
    }

    /// <summary>
    /// May be called after StartTutorial. The state then moves from TUTORIAL to BEFORE_FIRST_WAVE.
    /// </summary>
    public void StartMission()
    {
        if (missionState == MissionState.BRIEFING_OR_ARMORY ||
            missionState == MissionState.TUTORIAL)
        {
            missionState = MissionState.BEFORE_FIRST_WAVE;
        }

        // Setup and the countdown coroutine run only once. Later calls can only move the state
        // forward from BRIEFING_OR_ARMORY or TUTORIAL.
        if (missionStarted) return;
        missionStarted = true;

        SetupMission();

        StartCoroutine(CountdownNextWave());
    }

    /// <summary>
    /// Update the starttime of all waves by the time before the first wave
    /// </summary>
    void SetupMission()
    {
        // Raises WaveSpawned before any wave starts, so listeners get the full count of queued
        // waves.
        OnWaveSpawned();

        int timeToFirstWave = timeBeforeFirstWave;

        // Start times add up from the scheduled durations, not from when waves really end.
        // Example: timeBeforeFirstWave 15 and durations 30 and 45 give starts 15, 45 and 90.
        for (int i = 0; i < wave_waves.Count; i++)
        {
            wave_waves[i].startTimeInSec = timeToFirstWave;
            timeToFirstWave += wave_waves[i].timeToComplete;
        }
    }

    /// <summary>
    /// Waits through the pre-wave delay, then starts queued waves in order as their start times are
    /// reached. Paused frames still yield but add no time. At most one wave starts per frame,
    /// because NextWave snaps currentTime to that wave's start.
    /// </summary>
    IEnumerator CountdownNextWave()
    {
        // Written to the field, so resetting the clock adds nothing to bonusMerit.
        currentTime = 0;

        while (CurrentTime < timeBeforeFirstWave)
        {
            if (!cscr_Flags.Paused)
                CurrentTime += Time.deltaTime * WaveSpawnSpeedMultiplier;
            yield return null;
        }

        while (int_currentWave < wave_waves.Count)
        {
            if (!cscr_Flags.Paused)
                CurrentTime += Time.deltaTime * WaveSpawnSpeedMultiplier;

            if (CurrentTime >= wave_waves[int_currentWave].startTimeInSec)
            {
                NextWave();
            }

            yield return null;
        }

        bool_allWavesSpawned = true;
    }

    /// <summary>
    /// Set <see cref="targetTime"/> to the right value.
    /// </summary>
    public void NextWave(float startTime)
    {
        // Only raises the target. A request at or below the current target is ignored. bonusMerit
        // is cleared only when no fast-forward is running, so it counts from the first request.
        // Example: CurrentTime 40, request 60: bonusMerit becomes 0 and time runs at 40x until 60.
        if (startTime > targetTime)
        {
            if (targetTime <= CurrentTime)
                bonusMerit = 0.0f;
            
            targetTime = startTime;
        }        
    }

    /// <summary>
    /// Start the next wave.
    /// </summary>
    void NextWave() {
        // Guards against a call after every queued wave has started. In that case nothing is added
        // or counted.
        if (int_currentWave >= wave_waves.Count)
        {
            Debug.Log("All waves already spawned!");
            return;
        }

        if (WaveSpawnSound)
        {
            cscr_AudioManager.Instance.Play(WaveSpawnSound, transform, false, true);
        }

        // The first wave never gives merit. It switches the state to PLAYING and tells objectives
        // the waves have begun.
        if (int_currentWave == 0) {
            missionState = MissionState.PLAYING;
            foreach (var civUnit in arr_objectives) {
                civUnit.FirstWaveStarted = true;
            }
        } else if (targetTime >= wave_waves[int_currentWave].startTimeInSec) {
            // Merit is given only if the requested target reached this wave's start. Example:
            // start 60, target 60, bonusMerit 20 gives RoundToInt(20 × flt_meritPerSecEarly).
            cscr_Armory.Instance.Merit += Mathf.RoundToInt(bonusMerit * cscr_OptionsStatic.flt_meritPerSecEarly);
        }

        bonusMerit = 0.0f;

        //activate wave for spawning
        arr_activeWaves.Add(wave_waves[int_currentWave]);
        wave_waves[int_currentWave].StartWave();

        //all waves before this are not important but need to be accounted for (else next wave would spawn immediately)
        currentTime = wave_waves[int_currentWave].startTimeInSec;

        // Restarting the Invoke lets back-to-back waves extend the 5-second window instead of
        // ending it early.
        bool_justspawned = true;
        CancelInvoke("SpawnedRecently");
        Invoke("SpawnedRecently", 5f);

        //set next wave
        int_currentWave++;
        // Called after the increment, so listeners get the number of waves still to start.
        // Example: 5 queued waves, second just started: 3.
        OnWaveSpawned();
    }

    public event System.Action<int> WaveSpawned;

    void OnWaveSpawned()
    {
        if (WaveSpawned != null)
        {
            // Waves of a type other than Normal are subtracted from the count.
            int otherTypeCount = 0;
            foreach (var wave in wave_waves)
            {
                if (wave.waveType != WaveType.Normal)
                    otherTypeCount++;
            }

            WaveSpawned(wave_waves.Count - otherTypeCount - int_currentWave);
        }
    }

    /// <summary>
    /// Check if a defeat-condition applies for any of the civilian units. 
    /// </summary>
    void DefeatedCheck()
    {
        //go through all mission objectives and check if they are still active

        bool DEBUG_enemyRetreated = bool_enemyRetreated;
        bool DEBUG_motherShipRetreated = bool_motherShipRetreated;

        // Lose rules by objective: Captured needs CaptureValue at or above flt_maxCaptureValue.
        // Boarded and InRange trigger on any capture or any remaining pirate. The retreat cases
        // read flags or the objective's finished route.
        bool defeated = false;

        foreach (var civUnit in arr_objectives)
        {
            // Unity's bool conversion skips destroyed objectives, which then cannot cause a loss.
            if (!civUnit)
            {
                continue;
            }

            // Reset for each objective, so the message shown comes from the objective that failed.
            string Reason = string.Empty;

            switch (civUnit.loseCondition)
            {

                case LoseCondition.Captured:
                    if (civUnit.CaptureValue >= civUnit.flt_maxCaptureValue)
                    {
                        defeated = true;

                        // The message depends on the threshold. A maximum of 1.0 means fully
                        // captured. A lower maximum, such as 0.5, gives the "too much" message.
                        Reason = civUnit.flt_maxCaptureValue >= 1.0f ?
                            "The target was fully captured by pirates." :
                            "The pirates have captured too much of the target.";
                    }
                    break;

                case LoseCondition.Boarded:
                    if (civUnit.CaptureValue > 0.0f || civUnit.RemainingPirates > 0) {
                        defeated = true;
                        Reason = "The sailing boats were captured by pirates.";
                    }
                    break;

                case LoseCondition.InRange:
                    if (civUnit.CaptureValue > 0.0f || civUnit.RemainingPirates > 0) {
                        defeated = true;
                        Reason = "The pirates came too close to the cruise ship.";
                    }
                    break;

                case LoseCondition.EnemyRetreated:
                    if (DEBUG_enemyRetreated) {
                        defeated = true;
                        Reason = "The pirates escaped.";
                    }
                    break;

                case LoseCondition.MotherShipRetreated:
                    if (DEBUG_motherShipRetreated) {
                        defeated = true;
                        Reason = "The pirates escaped.";
                    }
                    break;

                case LoseCondition.TargetRetreated:
                    if (civUnit.HasFinishedRoute) {
                        defeated = true;
                        Reason = "The pirates escaped.";
                    }
                    break;

                case LoseCondition.RetreatedOrCaptured:
                    if (civUnit.HasFinishedRoute) {
                        defeated = true;
                        Reason = "The pirates escaped.";
                    }

                    // Checked after the route test, so when both hold, the capture message
                    // replaces the escape message.
                    if (civUnit.CaptureValue >= civUnit.flt_maxCaptureValue) {
                        defeated = true;

                        Reason = civUnit.flt_maxCaptureValue >= 1.0f ?
                            "The target was fully captured by pirates." :
                            "The pirates have captured too much of the target.";
                    }
                    break;
            }

            // defeated is never reset inside the loop, so the first failing objective ends the
            // check and its Reason is shown.
            if (defeated) {
                missionState = MissionState.DEFEATED;
                StartCoroutine(ShowEndScreen(reason: Reason));
                break;
            }

        }
    }

    /// <summary>
    /// Check if the civilian unit has reached the victory conditions
    /// </summary>
    void VictoryCheck()
    {
        // Every objective's ObjectiveComplete is rewritten on each check. The mission is won only
        // when every objective counts.
        bool bool_noWavesLeft;

        int victoryCounter = 0;

        foreach (var civUnit in arr_objectives)
        {
            // A skipped objective adds nothing to victoryCounter, so the counter cannot reach
            // arr_objectives.Length while it is skipped.
            if (civUnit._transform == null)
            {
                continue;
            }

            switch (civUnit.winCondition)
            {
                case WinCondition.Tutorial:
                    // A capture value of at least 0.25 completes the tutorial objective.
                    if (civUnit.CaptureValue >= 0.25f)
                    {
                        civUnit.ObjectiveComplete = true;
                        victoryCounter++;
                    }
                    else
                    {
                        civUnit.ObjectiveComplete = false;
                    }
                    break;

                case WinCondition.ProtectTarget:
                    // Won when every queued wave has started and none is still active, or, for an
                    // objective with path nodes, when it has finished its route.
                    bool_noWavesLeft = this.bool_allWavesSpawned && this.arr_activeWaves.Count == 0;

                    if (bool_noWavesLeft)
                    {
                        civUnit.ObjectiveComplete = true;
                        victoryCounter++;

                    }
                    else
                    {
                        if (civUnit.ObjectivePathNodes == null)
                        {
                            civUnit.ObjectiveComplete = false;
                        }
                        else
                        {                            
                            if (civUnit.HasFinishedRoute)
                            {
                                civUnit.ObjectiveComplete = true;
                                victoryCounter++;
                            }
                            else
                            {
                                civUnit.ObjectiveComplete = false;
                            }
                        }
                    }
                    break;
                case WinCondition.Survive:
                    bool_noWavesLeft = this.bool_allWavesSpawned && this.arr_activeWaves.Count == 0;

                    if (bool_noWavesLeft)
                    {
                        civUnit.ObjectiveComplete = true;
                        victoryCounter++;
                    }
                    else
                    {
                        civUnit.ObjectiveComplete = false;
                    }
                    break;

                case WinCondition.SurviveTimer:
                    if (civUnit.NoPiratesTimerPassed)
                    {
                        // Also sets bool_civExplosion. Once the state leaves PLAYING, Update's
                        // default branch uses it.
                        bool_civExplosion = true;
                        civUnit.ObjectiveComplete = true;
                        victoryCounter++;
                    }
                    else
                    {
                        civUnit.ObjectiveComplete = false;
                    }
                    break;

                case WinCondition.KillFleeingMotherShips:
                    // Counts when no mothership remains among the retreat wave's active units.
                    // After bool_motherShipRetreated is set, this case no longer updates or counts
                    // the objective, so the check cannot reach victory through it.
                    if (!bool_motherShipRetreated)
                    {
                        bool canBeKilled = false;
                        foreach (var unit in w_retreatWave.ActiveUnits)
                        {
                            if (unit.bool_isMotherShip)
                            {
                                canBeKilled = true;
                                break;
                            }
                        }

                        civUnit.ObjectiveComplete = !canBeKilled;

                        if (!canBeKilled)
                        {
                            victoryCounter++;
                        }
                    }
                    break;

                case WinCondition.RescueAllDrownlings:

                    // Nothing is updated or counted until every queued wave has started.
                    if (bool_allWavesSpawned)
                    {
                        bool DEBUG_selfRemainingCheck = false; // just works when drownling are in the active units because they lose their health when destroyed

                        foreach (var wave in wave_waves)
                        {
                            if (wave.RemainingUnitCount > 0)
                            {
                                DEBUG_selfRemainingCheck = true;
                                // Leaves only the inner foreach.
                                break;
                            }
                        }

                        if (DEBUG_selfRemainingCheck)
                        {
                            civUnit.ObjectiveComplete = false;
                            // Leaves the switch, not the outer loop, so the next objective is
                            // still checked.
                            break;
                        }

                        ReadOnlyCollection<cscr_Wreck> DEBUG_remainingWrecks = cscr_ObjectCache.Instance.roc_wrecks;

                        // Complete only when the object cache lists no wrecks at all.
                        if (DEBUG_remainingWrecks.Count == 0)
                        {
                            civUnit.ObjectiveComplete = true;
                            victoryCounter++;
                        }
                        else
                        {
                            civUnit.ObjectiveComplete = false;
                        }
                    }
                    break;

                case WinCondition.NoFleeingPirates:

                    // Requires that no enemy retreat was reported and that the retreat wave has no
                    // active units.
                    if (!bool_enemyRetreated && w_retreatWave.ActiveUnits.Count == 0)
                    {
                        civUnit.ObjectiveComplete = true;
                        victoryCounter++;
                    }
                    else
                    {
                        civUnit.ObjectiveComplete = false;
                    }

                    break;

                case WinCondition.CapturePirateLeader:
                    if (bool_hasCapturedPirateLeader)
                    {
                        civUnit.ObjectiveComplete = true;
                    }
                    else
                    {
                        civUnit.ObjectiveComplete = false;
                    }

                    if (civUnit.ObjectiveComplete)
                    {
                        victoryCounter++;
                    }
                    break;
            }
        }

        // The victoryCounter > 0 test keeps a mission with no objectives from being won at once.
        if (victoryCounter > 0 && victoryCounter == arr_objectives.Length)
        {
            cscr_IngameInterface.Instance.DeactivateFreeTargetIndicator();
            missionState = MissionState.VICTORIOUS;
            StartCoroutine(ShowEndScreen(reason: string.Empty));
        }
    }

    /// <summary>
    /// The switch runs when the coroutine starts, before any wait, so the state at that moment
    /// picks the branch. Any other state shows nothing.
    /// </summary>
    IEnumerator ShowEndScreen(string reason)
    {
        switch (missionState)
        {
            case MissionState.VICTORIOUS:
                // The 5-second delay comes before the stats, save, pause and blur.
                yield return new WaitForSeconds (5f);
                updateAchievementStats();
                SaveLevel(lastPlayedOnly: false);
                cscr_Util.Pause();
                cscr_Util.CameraBlur(true);
                
                cscr_EndScreen MissionWinScreen = FindObjectOfType(typeof(cscr_EndScreen)) as cscr_EndScreen;
                // Every level, the tutorial included, shows the one victory screen.
                MissionWinScreen.EnableWindow(ScreenState.Won);
                break;
            case MissionState.DEFEATED:
                yield return new WaitForSeconds (2f);
                cscr_Util.Pause();
                cscr_Util.CameraBlur(true);
                cscr_EndScreen MissionLoseScreen = FindObjectOfType(typeof(cscr_EndScreen)) as cscr_EndScreen;
                MissionLoseScreen.EnableWindow(ScreenState.Lost);
                // Only the defeat screen receives the reason text.
                MissionLoseScreen.xlbl_loseReason.Text = reason;
                break;
        }
    }

    /// <summary>
    /// Reports the chosen fleet's composition, and the current level plus one as the last level
    /// completed.
    /// </summary>
    void updateAchievementStats()
    {
        Debug.Log("fleetComposition" + FleetComposition.CheckFleetComposition(cscr_Armory.Instance.ChosenUnits));
        cs_StatManager.Instance.InvokeStatUpdate("fleetComposition", FleetComposition.CheckFleetComposition(cscr_Armory.Instance.ChosenUnits), typeof(FleetComposition.FleetComp));
        cs_StatManager.Instance.InvokeStatUpdate("LastLevelCompleted", cscr_Armory.Instance.CurrentLevel + 1, typeof(int));
    }

    /// <summary>
    /// Never lowers saved progress. Example: current level 3 with saved 2 gives SaveLevel(4, 4).
    /// With saved 7 it gives SaveLevel(7, 4).
    /// </summary>
    void SaveLevel(bool lastPlayedOnly)
    {
        int completed = cscr_Armory.Instance.CurrentLevel;
        int next = completed + 1;
        cscr_SaveManager.SetLastPlayed(completed);

        if (lastPlayedOnly)
            return;

        int latestCompleted = cscr_SaveManager.GetLastLevel();
        cscr_SaveManager.SaveLevel(completed >= latestCompleted ? next : latestCompleted, next);
    }

    /// <summary>delays sail warning so it appears earliest 5 seconds after last wave spawned</summary>
    void SpawnedRecently()
    {
        // Invoked by name from NextWave 5 seconds after each wave start.
        bool_justspawned = false;
    }

    /// <summary>removes the destroyed wave unit from the list of active waves. All units of the wave are destroyed.</summary>
    public void WaveComplete(cscr_Wave wave)
    {
        // Called by a wave when it is done. Removing a wave that is not in the list does nothing.
        // An empty list lets the Survive and ProtectTarget checks pass once every wave has
        // started.
        arr_activeWaves.Remove(wave);
    }

    /// <summary>set selected civilian unit to new Civilian unit reference removed from list. Then exits the game and activates endscreen</summary>
    public void MissionEnded(cscr_CivilianUnit civUnit)
    {
        // The new array has Length − 1 slots, so civUnit must appear exactly once in
        // arr_objectives.
        cscr_CivilianUnit[] arr_newCivilianUnits = new cscr_CivilianUnit[arr_objectives.Length - 1];
        int i_newCivilianUnitIndex = 0;
        foreach (cscr_CivilianUnit civilianObject in arr_objectives)
        {
            if (!civilianObject.Equals(civUnit))
            {
                arr_newCivilianUnits[i_newCivilianUnitIndex] = civilianObject;
                i_newCivilianUnitIndex++;
            }
        }
        arr_objectives = arr_newCivilianUnits;

        //enddialog
        missionState = MissionState.DEFEATED;
        // DEFEATED stops the checks in Update. The explosion flag then makes the default branch
        // show the defeat screen once flt_civUnitExplosionTime reaches its limit.
        bool_civExplosion = true;
    }

    public bool ActiveWavesContainSpawnbox(cscr_SpawnBox spawnBox)
    {
        // Linear scan of active waves only. Waves not started or already completed are not
        // searched.
        foreach (var wave in arr_activeWaves)
        {
            if(wave.spawnBoxes.Contains(spawnBox))
                return true;
        }

        return false;
    }
}
