/*
 * Runs a civilian ship that pirates capture by boarding. The count of pirates aboard is clamped to
 * int_maxPirates and drives the capture value, the SOS particles, the staged target models and the
 * pirate models seated at spawn points. Awake seats the starting pirates and sets up the
 * win-condition objects; the Start coroutine waits for the mission to play, then sets the path,
 * the stage step and the range indicator. Each unpaused Update stops or starts the engine from the
 * pirate count, the players in the way and the movement delay. Under SurviveTimer it also runs a
 * countdown while no pirates are aboard, which ends in the ExplodeC4 sinking sequence. Pirate AI
 * boats claim dock points through DockBoat and free them with RemoveBoat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Fader))]
public sealed class cscr_CivilianUnit : cscr_Unit
{

    /// <summary>
    /// Only read by CreateIndicator, which scales its radius, or its x and y widths, by 5 when
    /// building the range outline.
    /// </summary>
    public cscr_GridObjectRadius DetectionRadius;
    /// <summary>
    /// CreateIndicator builds the range outline only when this is InRange.
    /// </summary>
    public LoseCondition loseCondition = LoseCondition.Captured;
    /// <summary>
    /// SurviveTimer wires up the C4 progress ring in Awake and lets Update run the no-pirates
    /// countdown; NoFleeingPirates sets a mission flag in Awake.
    /// </summary>
    public WinCondition winCondition = WinCondition.Survive;

    public bool bool_oppositeDay;                               //Let the boat idle during the day and let it move at night
    /// <summary>
    /// Counted in seconds by Update; the default 2 * 60 gives 120 seconds, and the C4 ring shows
    /// the elapsed fraction of it.
    /// </summary>
    public float flt_noPiratesTime = 2 * 60;                    //The time the boss will wait if no pirates are alive (if that is possible)
    /// <summary>
    /// Upper clamp for the pirate count and the denominator of CaptureValue, so with 10 each pirate
    /// aboard adds 0.1.
    /// </summary>
    public int int_maxPirates = 10;                             //Sets the amount of possible pirates
    /// <summary>
    /// Each spawn point seats one pirate model, and their number, not int_maxPirates, limits how
    /// many models AddPirate creates.
    /// </summary>
    public Transform[] trf_pirateSpawns;
    public ParticleSystem ps_SOS;                               //Throw up the textures when pirates are needed
    public bool bool_hideGizmos;                                //Hides the gizmos with this value
    /// <summary>
    /// Awake calls AddPirate this many times, before Start has set the stage step.
    /// </summary>
    public int int_amountPiratesOnBoard;                        //Amount of pirates someone starts with

    /// <summary>
    /// Parallel to ai_dockedBoats: slot i of that array is the boat using dock point i.
    /// </summary>
    public GameObject[] gobj_dockPoints;                        //Amount of docking points for pirates
    public GameObject[] gobj_rescueDockPoints;                  //Dockpoint for the player
    public cscr_ObjectivepathRenderer gobj_objectivePath;       //The path the unit will follow
    public float flt_maxCaptureValue = 1f;                      //The max capture value
    public bool bool_fadeOutAtStart = false;                   //determines if the object gets faded out at start

    public bool bool_autoStartMoving = false;                   //When the first pirates attack a wave, this will make the ship start moving (no player is needed)
    public bool bool_canBeAttacked = true;

    public float flt_honkInterval = 10f;
    public AudioClip ac_horn;

    public GameObject[] stagesOfTarget;         //Model than needs to get build per stage
    public float flt_startDelay;                //Delays in the start function

    [SerializeField]
    private AudioSource as_noPiratesTick;                       //Bomb Countdown audio
    /// <summary>
    /// Grows by frame time while the countdown is enabled and is reset to zero each time the
    /// countdown starts.
    /// </summary>
    private float flt_curNoPiratesTime = 0f;                    //Current time of timer until Explosion
    private bool bool_noPiratesTimerEnabled = false;            //Bomb Countdown running
    /// <summary>
    /// Once set, StartNoPiratesTimer and StopNoPiratesTimer both return early, so the countdown
    /// can't be restarted or hidden.
    /// </summary>
    private bool bool_noPiratesTimerPassed = false;             //Bomb Countdown over

    private bool bool_firstWaveStarted = false;                 //sets to true if some pirates attack a wave. So the ship can move alone on a path.
    /// <summary>
    /// Sized to gobj_dockPoints in Awake; null entries are free dock slots.
    /// </summary>
    private cscr_AIUnit[] ai_dockedBoats;                       //Boats that are still alive

    /// <summary>
    /// Kept in step with the filled slots of ai_dockedBoats by DockBoat and RemoveBoat.
    /// </summary>
    private int int_amountDocked = 0;                           //Amount of pirates who are docked
    /// <summary>
    /// Filled in Start from the path renderer's sorted children; while a path renderer is set and
    /// this is still null, Update stops right after the base update.
    /// </summary>
    private Vector3[] arr_objectivePathNodes;                   //Path to follow
    private bool bool_hasFinishedRoute = false;                 //Set true when movement has stopped
    /// <summary>
    /// Written through AmountPiratesSpawned so that each change is clamped and refreshes the stage
    /// models and SOS particles.
    /// </summary>
    private int int_amountPiratesSpawned;                       //stores the amount of spawned pirates and controls it
    private Civ_State c_state;                                  //get and set the state
    /// <summary>
    /// Counted down in Update; the engine is restarted only once it is zero or below.
    /// </summary>
    private float flt_delayForMovement;                         //Delay additional to boarding

    /// <summary>
    /// Set in Start to 1 / (stage count + 1); while zero no stage model is loaded, which is the
    /// case for the pirates Awake adds.
    /// </summary>
    private float flt_capturePercentagePerStage = 0f;           //Stores the percentage for a stage (for building the model)
    private int int_currentStageNumber = 0;                     //Stores the current stage
    public Transform trf_animationHandle;

    /// <summary>
    /// Written each physics step by cscr_CivilianUnitPlayerCheck; above zero it stops the engine
    /// when no pirates are aboard and lets the horn sound.
    /// </summary>
    [NonSerialized] public int int_playersInTheWay;             //sets to number of players next to the ships.
    /// <summary>
    /// Keeps Honk from starting another horn while it waits out flt_honkInterval.
    /// </summary>
    private bool bool_isHonking;

    private cscr_ProgressCircular cp_c4Progress;

    private bool bool_objectiveComplete = false;
    /// <summary>
    /// Set to the fade duration by FadeGameObject and counted down to zero in Update.
    /// </summary>
    public float float_isFadingTime; //fading!
    /// <summary>
    /// Makes the capture tooltip show once per crossing of CaptureValue 0.5; GetPirate clears it
    /// when the value drops below 0.5.
    /// </summary>
    private bool zodiacTooltipShown;

    private int AmountPiratesSpawned
    {
        get
        {
            return int_amountPiratesSpawned;
        }
        set
        {
            // With int_maxPirates 10, setting 11 stores 10 and setting -1 stores 0.
            int_amountPiratesSpawned = Mathf.Clamp(value, 0, int_maxPirates);

            if (flt_capturePercentagePerStage > 0f)
            {
                // With three stage models each stage spans 0.25: 3 of 10 pirates gives 0.3 and
                // floor(0.3 / 0.25) = 1, while 10 of 10 gives 4, which LoadStage clamps to 3.
                int newStageNumber = Mathf.FloorToInt(CaptureValue / flt_capturePercentagePerStage);
                if (newStageNumber != int_currentStageNumber)
                {
                    LoadStage(newStageNumber);
                }
            }
            // The SOS particles play while any pirate is aboard and stop at zero; the isStopped
            // checks keep a running system from being restarted each change.
            if (ps_SOS)
            {
                if (int_amountPiratesSpawned <= 0)
                {
                    if (!ps_SOS.isStopped)
                    {
                        ps_SOS.Stop();
                    }
                }
                else
                {
                    if (ps_SOS.isStopped)
                    {
                        ps_SOS.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fraction of the maximum aboard, e.g. 5 of 10 gives 0.5, the point at which AddPirate shows
    /// the capture tooltip.
    /// </summary>
    public float CaptureValue  { get { return (float)AmountPiratesSpawned / (float)int_maxPirates; } }
    public float DelayForMovement { set { flt_delayForMovement = value; } }
    public bool FirstWaveStarted { set { bool_firstWaveStarted = value; } }
    public Vector3[] ObjectivePathNodes { get { return arr_objectivePathNodes; } }
    public bool HasFinishedRoute { get { return bool_hasFinishedRoute; } }
    /// <summary>
    /// True only after the countdown ran out and ExplodeC4 set bool_destroyed, which happens once
    /// the sinking passes 35 percent.
    /// </summary>
    public bool NoPiratesTimerPassed { get { return bool_noPiratesTimerPassed && bool_destroyed; } }
    public Civ_State State { get { return c_state; } set { c_state = value; } }
    /// <summary>
    /// Reports the clamped count, which can exceed the number of seated pirate models.
    /// </summary>
    public override int RemainingPirates { get { return AmountPiratesSpawned; } }
    public bool ObjectiveComplete { get { return bool_objectiveComplete; } set { if (bool_objectiveComplete != value) { bool_objectiveComplete = value; } } }

    private Mesh rangeIndicatorMesh = null;
    private Material rangeIndicatorMaterial;
    private float rangeIndicatorAlpha;
    
	protected override void Awake()
    {
        base.Awake();

        // AddPirate counts each pirate and seats its model while spawn slots remain.
        for (int i = 0; i < int_amountPiratesOnBoard; i++)
        {
            AddPirate(null);
        }

        // specific to win condition:
        switch (winCondition)
        {
            case WinCondition.SurviveTimer:
                // The C4 ring sits two levels below its billboard object; that object gets the RTS
                // camera and stays hidden until StartNoPiratesTimer shows it.
                cp_c4Progress = _transform.FindChild("C4Container").gameObject.GetComponentInChildren<cscr_ProgressCircular>();
                cp_c4Progress.transform.parent.parent.GetComponent<cscr_Billboard>().SetCam(GameObject.Find("RTSCamera").GetComponentInChildren<Camera>());
                cp_c4Progress.transform.parent.parent.gameObject.SetActive(false);
                break;
            case WinCondition.NoFleeingPirates:
                cscr_Mission.CurrentMission.RetreatWaveActsAsNormalWave = true;
                break;
        }
        // \win condition
        
        ai_dockedBoats = new cscr_AIUnit[gobj_dockPoints.Length];
        c_state = Civ_State.Default;
        // The registration is undone in OnDestroy.
        cscr_ObjectCache.Instance.RegisterCivilianUnit(this);
        
        // Each unit owns its indicator mesh and material, which Start builds; a unit holds none
        // before that.
        if (rangeIndicatorMesh != null)
        {
            UnityEngine.Object.Destroy(rangeIndicatorMesh);
            rangeIndicatorMesh = null;
        }
	}

    /// <summary>
    /// Runs as a coroutine, so everything after the wait happens only once the mission is PLAYING,
    /// and path following starts only after any start delay.
    /// </summary>
    private IEnumerator Start()
    {
        // Movers path on the civilian grid from cscr_PathManager.
        if (GridObject.HasMover)
            GridObject.Mover.grid = cscr_PathManager.Instance.grid_civilians;
        
        // Fade-out at start is instant; otherwise the boundary check runs with instantFade, so a
        // unit starting outside the level is hidden at once.
        if (bool_fadeOutAtStart)
        {
            FadeGameObject(false, 0, false);
        }
        else
            CheckBoundariesAndFade(true);

        // Children are hidden before the wait, so a delayed unit shows nothing until its delay
        // after PLAYING has passed.
        if (flt_startDelay > 0)
        {
            foreach (Transform child in _transform)
            {
                child.gameObject.SetActive(false);
            }
        }

        while (cscr_Mission.CurrentMission.MissionState != MissionState.PLAYING)
        {
            yield return null;
        }

        flt_minTimeCollision = 80f;

        // adapt to daynight:
        if (cscr_Armory.Instance.dayMode == DayMode.NIGHT)
            NightMode();
        
        // delayed start:
        if (flt_startDelay > 0)
        {
            yield return new WaitForSeconds(flt_startDelay);

            // start:
            foreach (Transform child in _transform)
            {
                child.gameObject.SetActive(true);
            }
        }

        // Node positions are copied once, so moving the path children later does not change the
        // route.
        if (gobj_objectivePath != null)
        {
            arr_objectivePathNodes = new Vector3[gobj_objectivePath.sortedChilds.Length];
            for (int i = 0; i < arr_objectivePathNodes.Length; i++)
            {
                arr_objectivePathNodes[i] = gobj_objectivePath.sortedChilds[i].position;
            }

            if (GridObject.HasMover)
            {
                SetPathTo(arr_objectivePathNodes);
                // OnArrive unsubscribes itself, so arrival marks the route finished once.
                GridObject.Mover.Arrived += OnArrive;
            }
        }
        // Three models give 0.25; the + 1 leaves stage 0, with no model, as the first quarter of
        // the capture range.
        if (stagesOfTarget.Length > 0)
            flt_capturePercentagePerStage = 1f / (stagesOfTarget.Length + 1);

        // Honk loops for the object's lifetime.
        StartCoroutine(Honk());
        CreateIndicator();
    }

    private void CreateIndicator()
    {
        // The outline is built only with a detection radius, a grid object and the InRange lose
        // condition; otherwise the mesh stays null and DrawIndicator returns at once.
        if (DetectionRadius == null)
            return;
        if (GridObject == null)
            return;

        if (loseCondition != LoseCondition.InRange)
            return;

        rangeIndicatorMesh = new Mesh();
        rangeIndicatorMaterial = new Material(Shader.Find("Particles/Alpha Blended"));
        // The material starts fully transparent; DrawIndicator sets the real tint each frame.
        rangeIndicatorMaterial.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, 0f));
        rangeIndicatorAlpha = 0f;
        
        if (DetectionRadius.circular)
        {
            // The outline points are built around the local origin, because DrawIndicator places
            // the mesh with the unit's local-to-world matrix.
            float radius = DetectionRadius.radius*5;
            var _circle_points = cscr_RangeIndicator.CalculateIndicatorStatic(0, 0, radius, 60);
            cscr_RangeIndicator.CreateLines(rangeIndicatorMesh, _circle_points, 1f);
        }
        else
        {
            // Square
            var bounds = GridObject.GetRect();
            var xMin = bounds.xMin - DetectionRadius.xWidth*5;
            var xMax = (bounds.xMax-1) + DetectionRadius.xWidth*5;
            var yMin = bounds.yMin - DetectionRadius.yWidth*5;
            var yMax = (bounds.yMax-1) + DetectionRadius.yWidth*5;
            
            Vector3 botLeft = new Vector3(xMin, 0, yMin);
            Vector3 topRight = new Vector3(xMax, 0, yMax);

            // Only the size of the widened grid rectangle is passed on, with its z length cut to
            // 90 percent.
            float xlength = topRight.x - botLeft.x;
            float zlength = topRight.z - botLeft.z;
            Vector3 _rectSize = new Vector3(xlength, 1, (zlength * 0.9f));
            var _sqr_points = cscr_RangeIndicator.CalculateSqrIndicatorStatic(0.6f, _rectSize, 60);
            cscr_RangeIndicator.CreateLines(rangeIndicatorMesh, _sqr_points, 1f);
        }
        
        
    }
    
    private void DrawIndicator()
    {
        // Nothing is drawn before CreateIndicator makes a mesh or while the alpha is at or below
        // zero.
        if (rangeIndicatorMesh == null)
            {return;}
        if (rangeIndicatorAlpha <= 0)
            { return; }

        var mtx = transform.localToWorldMatrix;

        // Red at up to 0.2 alpha while pirates are aboard, orange at up to 0.15 otherwise, both
        // scaled by the fade alpha.
        rangeIndicatorMaterial.SetColor("_TintColor", AmountPiratesSpawned > 0 ? new Color(1.0f, 0.0f, 0.0f, rangeIndicatorAlpha * 0.2f) : new Color(1.0f, 0.3f, 0f, rangeIndicatorAlpha*0.15f));
        cscr_RangeIndicator.DrawLines(rangeIndicatorMesh, mtx, rangeIndicatorMaterial);
    }
    
    private void OnDestroy()
    {
        // Frees the mesh and material that CreateIndicator created.
        Destroy(rangeIndicatorMesh);
        rangeIndicatorMesh = null;
        Destroy(rangeIndicatorMaterial);

        cscr_ObjectCache.Instance.UnregisterCivilianUnit(this);
    }

    /// <summary>
    /// Indicator drawing and the fade timers run before the pause check, so the outline keeps
    /// fading out while paused; fading in and all movement logic run only while playing.
    /// </summary>
    protected override void Update()
    {
        // draw detection area:
        DrawIndicator();

        // At 0.5 per second a full alpha of 1 fades out in two seconds, and the fade-in below uses
        // the same rate.
        if (bool_isFadeOut && rangeIndicatorAlpha > 0)
            rangeIndicatorAlpha -= Time.deltaTime * 0.5f;
        
        // fading!
        if (float_isFadingTime > 0)
            float_isFadingTime -= Time.deltaTime;

        if (cscr_Flags.Paused || cscr_Mission.CurrentMission.MissionState != MissionState.PLAYING)
            return;
        base.Update();

        if (gobj_objectivePath != null && arr_objectivePathNodes == null)
            return;

        if (!bool_isFadeOut && rangeIndicatorAlpha < 1)
            rangeIndicatorAlpha += Time.deltaTime * 0.5f;

        // Only a unit that can move rechecks the level boundary, fading out when it leaves and
        // back in when it returns.
        if (GridObject.HasMover && GridObject.Mover.CanMove)
            CheckBoundariesAndFade(false);

        if (flt_delayForMovement > 0)
            flt_delayForMovement -= Time.deltaTime;

        // With pirates aboard the ship is held still, or driven when bool_oppositeDay is set, and
        // the no-pirates countdown is stopped.
        if (AmountPiratesSpawned > 0)
        {
            if (GridObject.HasMover)
            {
                if (bool_oppositeDay)
                {
                    StartEngine(0f);
                }
                else
                {
                    if (GridObject.Mover.CanMove)
                        StopEngine(0f);
                }
            }

            if (winCondition == WinCondition.SurviveTimer)
            {
                StopNoPiratesTimer();
            }
        }
        else
        {
            if (AmountPiratesSpawned < 0)
            {
                print("possible bug: negative pirates");
                KillPirates();
                AmountPiratesSpawned = 0;
            }

            // With no pirates aboard, docked AI boats are destroyed unless they are still docking,
            // and any pirate models left under the spawn points are removed.
            foreach (var ai in ai_dockedBoats)
            {
                if (ai == null || ai.es_state == EnemyState.Docking)
                    continue;
                
                Destroy(ai.gameObject);
            }

            foreach (var spawn in trf_pirateSpawns)
            {
                foreach (Transform child in spawn)
                {
                    Destroy(child.gameObject);
                }
            }
            if (winCondition == WinCondition.SurviveTimer)
            {
                StartNoPiratesTimer();
            }

            if (bool_oppositeDay)
            {
                if (GridObject.HasMover && GridObject.Mover.CanMove)
                    StopEngine(0f);
            }
            else
            {
                // Without pirates and off opposite day, the ship stops for players in its path;
                // otherwise it restarts once the movement delay is over, a first wave has started
                // or auto start is set, and it isn't boarded.
                if (int_playersInTheWay > 0)
                {
                    StopEngine(0f);
                }
                else
                {
                    if (GridObject.HasMover && !GridObject.Mover.CanMove && flt_delayForMovement <= 0)
                    {
                        if (bool_firstWaveStarted || bool_autoStartMoving)
                        {
                            if (c_state != Civ_State.Boarded)
                                StartEngine(0f);
                        }
                    }
                }
            }
        }
        
        
        // With flt_noPiratesTime 120, after 60 seconds the ring shows 0.5; at 120 ExplodeC4
        // starts, the tick stops, and bool_noPiratesTimerPassed keeps the sequence from starting a
        // second time.
        if (bool_noPiratesTimerEnabled)
        {
            flt_curNoPiratesTime += Time.deltaTime;
            if (cp_c4Progress)
            {
                cp_c4Progress.progress = flt_curNoPiratesTime / flt_noPiratesTime;
            }
            if (flt_curNoPiratesTime >= flt_noPiratesTime)
            {
                if (!bool_noPiratesTimerPassed)
                {
                    StartCoroutine(ExplodeC4());
                }

                bool_noPiratesTimerPassed = true;       
            }
            if (flt_curNoPiratesTime >= flt_noPiratesTime)
            {
                as_noPiratesTick.Stop();
            }
            else if (!as_noPiratesTick.isPlaying)
            {
                as_noPiratesTick.Play();
            }
            
        }
        else if (as_noPiratesTick)
        {

            // Silences the tick while no countdown is running.
            if(as_noPiratesTick.isPlaying)
                as_noPiratesTick.Stop();
        }
    }

    /// <summary>
    /// Sinks the ship: explosions at the hull and at each conflagration, then an eased tilt and
    /// drop over about ten seconds.
    /// </summary>
    private IEnumerator ExplodeC4()
    {
        yield return null;

        // Conflagrations are gathered up front; each is lit at half intensity with its own
        // explosion and a random 0.05 to 0.15 second pause.
        var conflags = base.transform.GetComponentsInChildren<cscr_Conflagration>();

        yield return null;

        Explosion(_transform.position + Vector3.up);
        yield return new WaitForSeconds(0.05f);
        
        if (ac_dieSound)
        {
            cscr_AudioManager.Instance.PlayClipAtPoint(ac_dieSound, _transform.position, 0.5f, 390f);
        }

        //Stop Engine
        StopEngine(0);

        for (int i = 0; i < conflags.Length; ++i)
        {
            conflags[i].FireIntensity = 0.5f;
            conflags[i].Enable();

            Explosion(conflags[i].transform.position);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.15f));
        }
        yield return new WaitForSeconds(0.6f);

        // Tilt and move ship
        var startRot = base.transform.rotation;
        var startPos = base.transform.position;
        var targRot = startRot * Quaternion.Euler(3f,-2f,1f);
        // In total the ship drops 3 units and tilts a few degrees.
        var targVec = startPos + new Vector3(0, -3f, -0.1f);

        float t=0f;
        while (t<1f)
        {
            yield return null;
            // t grows by 0.1 per second, so the sink lasts about ten seconds and bool_destroyed is
            // set after about 3.5 seconds, when t passes 0.35.
            t += (Time.deltaTime * 0.1f);

            if (t > 0.35f)
            {
                bool_destroyed = true;
            }

            // Smoothstep easing: at t = 0.25 the weight is 0.15625, at t = 0.5 it is 0.5.
            base.transform.rotation = Quaternion.Lerp(startRot, targRot, t * t * (3f - 2f * t));
            base.transform.position = Vector3.Lerp(startPos, targVec, t * t * (3f - 2f * t));

            // after first explosion: delete C4 container
            foreach (Transform child in base.transform)
            {
                // The C4 container is found by name and hidden on every frame of the sink.
                if (child.name == "C4Container")
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        bool_destroyed = true;
    }

    private void RandomExplosion()
    {
        if (dtn_killExplosion.Length <= 0)
            return;

        // Random point in a box in the ship's local axes, -6 to 6 on x, 0 to 6 on y and -12 to 10
        // on z, rotated into world space.
        var randomPosition = _transform.position + _transform.rotation * new Vector3(UnityEngine.Random.Range(-6f, 6f), UnityEngine.Random.Range(0f, 6f), UnityEngine.Random.Range(-12f, 10f));
        var exp = Instantiate(dtn_killExplosion[UnityEngine.Random.Range(0, dtn_killExplosion.Length)], randomPosition, _transform.rotation) as Detonator;
        exp.size *= 1.5f;
        exp.name = name + "_Explosion(Instantiated)";
    }

    private void Explosion(Vector3 pos)
    {
        if (dtn_killExplosion.Length <= 0)
            return;

        var exp = Instantiate(dtn_killExplosion[UnityEngine.Random.Range(0, dtn_killExplosion.Length)], pos, _transform.rotation) as Detonator;
        // Each explosion is made 1.5 times the prefab's size.
        exp.size *= 1.5f;
        exp.name = name + "_Explosion(Instantiated)";
    }

    private void OnArrive()
    {
        GridObject.Mover.Arrived -= OnArrive;
        bool_hasFinishedRoute = true;
    }

    //Stages of buildup
    private void LoadStage(int stageNo)
    {
        // Moves the stage model from int_currentStageNumber to stageNo; going up replaces each
        // stage child in turn, so 0 to 2 creates stage1, then destroys it and creates stage2.
        // Stage n uses prefab n - 1, and stage 0 has no model.
        stageNo = Mathf.Clamp(stageNo, 0, stagesOfTarget.Length);
        if (stageNo > 0 && stageNo > int_currentStageNumber)
        {
            for (int i = int_currentStageNumber + 1; i <= stageNo; i++)
            {
                if (i > 0)
                {
                    var oldStage = _transform.FindChild("stage" + (i - 1));
                    if (oldStage)
                        Destroy(oldStage.gameObject);
                }

                GameObject prefab = stagesOfTarget[i - 1];
                // Placed at the prefab's local offset added to the unit position, then reparented;
                // the local position and rotation copied from the prefab set its final placement.
                GameObject stage = Instantiate(prefab, new Vector3(prefab.transform.localPosition.x + _transform.position.x, prefab.transform.localPosition.y + _transform.position.y, prefab.transform.localPosition.z + _transform.position.z), _transform.rotation * prefab.transform.rotation) as GameObject;
                stage.name = "stage" + i;
                stage.transform.parent = _transform;
                stage.transform.localPosition = prefab.transform.localPosition;
                stage.transform.localRotation = prefab.transform.localRotation;
            }
        }
        else                        // decrease
        {
            // Going down removes the children above the new stage, then rebuilds the lower stage
            // model, which going up removed.
            for (int i = stageNo + 1; i <= int_currentStageNumber; i++)
            {
                var oldStage = _transform.FindChild("stage" + i);
                if (oldStage)
                    Destroy(oldStage.gameObject);
            }
            // Going from 3 to 1 destroys stage2 and stage3, sets the current number to 0, and the
            // recursive call creates stage1; going down to 0 only destroys.
            if (stageNo > 0 && stageNo < int_currentStageNumber)
            {
                int_currentStageNumber = stageNo - 1;
                LoadStage(stageNo);
            }
        }
        

        // The recursive call above also ends by setting this same number.
        int_currentStageNumber = stageNo;
    }

    /// <summary>
    /// Fades out only when the unit leaves the level and back in only when it is inside again; the
    /// fade-out test passes an extra 1f to IsWithinLevel that the fade-in test does not.
    /// </summary>
    private void CheckBoundariesAndFade(bool instantFade)
    {
        if (!bool_isFadeOut) //it stayed within his boundaries
        {
            if (!cscr_Util.IsWithinLevel(_transform.position, 1f))
                FadeGameObject(false, instantFade ? 0f : 1f, false);
        }
        else
        {
            if (cscr_Util.IsWithinLevel(_transform.position))
            {
                gameObject.SetActive(true);
                FadeGameObject(true, instantFade ? 0f : 1f, false);
            }
        }
    }

    /// <summary>
    /// Fades the unit and every seated pirate model, switches wave particles and lights with it,
    /// and records the fade state that AddPirate, AddBoat, the boundary check and the indicator
    /// read.
    /// </summary>
    private void FadeGameObject(bool fadeIn, float duration, bool killAfterFade)
    {
        gameObject.SetActive(true);

        cscr_Util.Fade((gameObject), fadeIn, duration, true, killAfterFade);

        foreach (cscr_Pirate p in InstancedPirates)
        {
            if (p)
            {
                cscr_Util.Fade((p.gameObject), fadeIn, duration, true, killAfterFade);
            }
        }
        if (fadeIn)
        {
            foreach (cscr_WaveParticles child in base.GetComponentsInChildren<cscr_WaveParticles>())
            {
                child.AllowParticles = true;
            }
            foreach (Light child in base.GetComponentsInChildren<Light>())
            {
                child.enabled = true;
            }
            bool_isFadeOut = false;
        }
        else
        {
            foreach (cscr_WaveParticles child in base.GetComponentsInChildren<cscr_WaveParticles>())
            {
                child.AllowParticles = false;
            }
            foreach (Light child in base.GetComponentsInChildren<Light>())
            {
                child.enabled = false;
            }
            bool_isFadeOut = true;
        }

        float_isFadingTime = duration;
    }

    /// <summary>
    /// Passes false to the base whatever dieInstant is, then reports the end of the mission with
    /// this unit.
    /// </summary>
    protected override void Die(bool dieInstant = true)
    {
        base.Die(false);
        
        cscr_Mission.CurrentMission.MissionEnded(this);
    }
    
    public void AddPirate(Material material = null)
    {
        // A model is seated only while the count is below the number of spawn points; the count
        // itself still rises, up to int_maxPirates.
        if (pir_pirates.Length > 0 && AmountPiratesSpawned < trf_pirateSpawns.Length)
        {
            var prefab = pir_pirates[UnityEngine.Random.Range(0, pir_pirates.Length)];
            // Each new model goes to the spawn point indexed by the number of models already
            // seated, wrapping to the first when that runs past the end.
            var spawnPointIndex = InstancedPirates.Count;
            if (spawnPointIndex >= trf_pirateSpawns.Length)
                spawnPointIndex = 0;
            var spawnPoint = trf_pirateSpawns[spawnPointIndex];
            var pir = (cscr_Pirate)Instantiate(prefab, spawnPoint.position, Quaternion.identity);
            pir._transform.parent = spawnPoint;
            pir._transform.localRotation = Quaternion.identity;
            InstancedPirates.Add(pir);
            
            if (material)
                pir.trf_body.GetComponent<Renderer>().material = material;

            // New models match the unit's fade: hidden at once while it is faded out, otherwise
            // faded in over one second.
            if (bool_isFadeOut)
            {
                cscr_Util.Fade(pir.gameObject, false, 0f);
            }
            else
            {
                cscr_Util.Fade(pir.gameObject, true, 1f);
            }
        }
        AmountPiratesSpawned++;

        // With int_maxPirates 10 the fifth pirate brings CaptureValue to 0.5 and shows the
        // tooltip, once until the value drops below 0.5 again.
        if (CaptureValue >= 0.5f && !zodiacTooltipShown)
        {
            cscr_IngameInterface.Instance.PiratesCapturedTargetToolTip();
            zodiacTooltipShown = true;
        }
    }

    public override cscr_Pirate GetPirate(bool fade, bool destroy = false)
    {
        // The base hands over the pirate model; this only lowers the count, never below zero.
        var p = base.GetPirate(fade, destroy);

        if(AmountPiratesSpawned > 0)
            AmountPiratesSpawned--;

        if (CaptureValue < 0.5f)
        {
            zodiacTooltipShown = false;
        }

        return p;
    }

    public GameObject DockBoat(cscr_AIUnit boat)
    {

        // Gives the first free dock slot to the boat and returns its dock point, or null when
        // every slot is taken.
        if (int_amountDocked < ai_dockedBoats.Length)
        {
            var i = Array.FindIndex(ai_dockedBoats, ai => ai == null);
            if (i < 0) return null;

            int_amountDocked++;
            ai_dockedBoats[i] = boat;

            return gobj_dockPoints[i];
        }
        return null;
    }

    public void AddBoat(cscr_AIUnit boat)
    {
        if (bool_isFadeOut)
        {
            cscr_Util.Fade(boat.gameObject, false, 0f);
        }
    }

    public void RemoveBoat(cscr_AIUnit boat)
    {
        for (int i = 0; i < ai_dockedBoats.Length; i++)
        {
            if (ai_dockedBoats[i] != boat)
                continue;
            ai_dockedBoats[i] = null;
            // Every slot holding this boat is cleared and counted down.
            int_amountDocked--;
        }
    }

    /// <summary>
    /// Returns the rescue dock point nearest the boat, or null when there is none; on equal
    /// distances the later point wins through the &lt;= test.
    /// </summary>
    public GameObject RescueDockpoint(GameObject rescueBoat)
    {
        var rescue = rescueBoat.transform;
        var closestIndex = -1;
        float closestSqr = 0f;

        if (gobj_rescueDockPoints.Length > 0)
        {
            closestSqr = (rescue.position - gobj_rescueDockPoints[0].transform.position).sqrMagnitude;
        }

        for (int i = 0; i < gobj_rescueDockPoints.Length; i++)
        {
            if (Mathf.Abs((rescue.position - gobj_rescueDockPoints[i].transform.position).sqrMagnitude) <= closestSqr)
            {
                closestSqr = (rescue.position - gobj_rescueDockPoints[i].transform.position).sqrMagnitude;
                closestIndex = i;
            }
        }

        return closestIndex < 0 ? null : gobj_rescueDockPoints[closestIndex];
    }

    public float DistanceClosestEnemy()
    {
        // With no enemy in range the result is sqrt(999), about 31.6.
        var closestSqr = 999f;
        foreach (var ai in cscr_ObjectCache.Instance.roc_aiUnits)
        {
            // The range test uses flattened 2D positions and flt_detectionRadius, while the kept
            // distance is measured in 3D.
            if (!cscr_Util.WithinRange(_transform.position.ToFlat2D(), ai._transform.position.ToFlat2D(), flt_detectionRadius)) continue;

            var sqrDistance = (_transform.position - ai.transform.position).sqrMagnitude;
            if (sqrDistance < closestSqr) closestSqr = sqrDistance;
        }
        return Mathf.Sqrt(closestSqr);
    }
    
    //Timers
    private void StartNoPiratesTimer()
    {
        // Does nothing while running or after it ran out; otherwise shows the C4 ring and restarts
        // the count from zero.
        if (bool_noPiratesTimerEnabled ||
            bool_noPiratesTimerPassed)
            return;

        cp_c4Progress.transform.parent.parent.gameObject.SetActive(true);

        bool_noPiratesTimerEnabled = true;
        bool_noPiratesTimerPassed = false;
        flt_curNoPiratesTime = 0f;
    }
    private void StopNoPiratesTimer()
    {
        // Only a running countdown that hasn't run out is stopped and hidden; its elapsed time
        // stays until the next start resets it.
        if (!bool_noPiratesTimerEnabled ||
            bool_noPiratesTimerPassed)
            return;

        cp_c4Progress.transform.parent.parent.gameObject.SetActive(false);

        bool_noPiratesTimerEnabled = false;
        bool_noPiratesTimerPassed = false;
    }

    /// <summary>
    /// Plays the horn while players are in the way and no pirates are aboard, then waits
    /// flt_honkInterval, 10 seconds by default, before it can play again; otherwise it rechecks
    /// every frame.
    /// </summary>
    private IEnumerator Honk()
    {
        while (true)
        {
            if (int_playersInTheWay <= 0 || ac_horn == null || bool_isHonking || AmountPiratesSpawned > 0)
            {
                yield return null;
                continue;
            }

            bool_isHonking = true;
            cscr_AudioManager.Instance.Play(ac_horn, _transform, true, 0.5f, true);

            yield return new WaitForSeconds(flt_honkInterval);
            bool_isHonking = false;
        }
    }

    
}
