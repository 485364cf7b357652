/*
 * Flies a helicopter unit over the helicopter path grid. It spins the rotors and plays the flight
 * sound, holds a target height every frame and tilts the body to match its motion. Awake sets up a
 * kinematic rigidbody and registers with the object cache. Start waits for the path manager, snaps
 * to the helipad anchor and launches KeepAltitude, which runs for the object's life. Coroutines
 * such as TakeOff, CruiseTo, Maneuver, Recall and Land share hpm_mode and flt_targetAltitude;
 * KeepAltitude and LateUpdate react to both. Subclasses chain these routines, awaiting each with
 * yield return StartCoroutine.
 */
#region

using System;
using System.Collections;
using UnityEngine;

#endregion

[RequireComponent(typeof (cscr_MovingGridObject))]
public abstract class cscr_Helicopter : MonoBehaviour, IMover {

    /// <summary>
    /// Seconds an airborne helicopter may go without a target; the assault subclass compares
    /// timeWithoutTarget against this and recalls once it is reached.
    /// </summary>
    protected const float noTargetTime = 5f;

    /// <summary>
    /// Landed pauses both KeepAltitude and the visual tilt. Cruise makes a second CruiseTo return
    /// at once. Maneuver and Assault are set while docking onto a unit or boarding it.
    /// </summary>
    protected enum HelicopterMode {
    
        Landed, 
        Airborne, 
        Cruise, 
        Maneuver, 
        Assault    
    }
    
    public float flt_restockTime = 3f;
    public float flt_targetSearchInterval = 0.5f;
    public float flt_cruiseAltitude = 30f;
    /// <summary>
    /// Divides the remaining height gap to give KeepAltitude's SmoothDamp smoothing time, so a gap
    /// of 10 units at 0.8 gives 12.5 seconds; a larger value closes the gap faster.
    /// </summary>
    public float flt_maxVerticalVelocity = 0.8f;

    /// <summary>
    /// Also sets how fast the tilt changes: at most this many degrees per second on both pitch and
    /// roll.
    /// </summary>
    private const float maxRollAngle = 30f;
    private const float maxPitchAngle = 20f;
    
    /// <summary>
    /// Source whose name, speeds, altitude and restock time Upgrade copies; it must be set before
    /// Upgrade is called.
    /// </summary>
    public cscr_Helicopter UpgradeTo;
     
    public cscr_Motor mtr_mainRotor;
    public cscr_Motor mtr_rearRotor;

    public AudioClip ac_flight;
    public float ac_flight_volume = 0.8f;

    protected HelicopterMode hpm_mode = HelicopterMode.Landed;

    /// <summary>
    /// CruiseTo loops end as soon as this becomes null or destroyed.
    /// </summary>
    protected Transform target;
    protected float timeWithoutTarget;

    /// <summary>
    /// Height KeepAltitude moves toward; WaitForAltitude waits until the position equals it
    /// exactly.
    /// </summary>
    protected float flt_targetAltitude;

    /// <summary>
    /// Land reads this once to choose between shutting the engines down and only waiting out the
    /// restock time.
    /// </summary>
    protected abstract bool stopEngines { get; }
    public cscr_Turret_Helipad thp_helipad { get; set; }

    public Transform _transform { get; protected set; }
    public cscr_GridObject GridObject { get; private set; }
    
    /// <summary>
    /// Position stored by the last TwistAndTurn, so DefaultTwistAndTurn measures one frame of
    /// movement; Vector3.zero means nothing has been stored yet.
    /// </summary>
    private Vector3 previousPosition;

    [SerializeField] protected cscr_BusyTimer bt_timer;

    public abstract float extraRestockTime { get; }

    #region Unity methods

    protected virtual void Awake() {

        _transform = transform;
        GridObject = GetComponent<cscr_GridObject>();

        var rigid = GetComponent<Rigidbody>();

        if ( !rigid ) {

            rigid = gameObject.AddComponent<Rigidbody>();

        }

        // With no gravity and kinematic set, the body moves only through the transform writes made
        // by the mover and by KeepAltitude.
        rigid.useGravity = false;
        rigid.isKinematic = true;
        rigid.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        
        // Paired with the unregister in OnDestroy.
        cscr_ObjectCache.Instance.RegisterHeli( this );

    }

    protected virtual IEnumerator Start() {

        // Polls each frame until the path manager exists, because the mover's grid and any later
        // pathing need it.
        while ( cscr_PathManager.Instance == null ) { 
            
            yield return null;
        
        }

        GridObject.Mover.grid = cscr_PathManager.Instance.grid_helis;

        if ( thp_helipad ) {

            _transform.position = thp_helipad.AnchorPosition.position;
            _transform.rotation = thp_helipad.AnchorPosition.rotation;

        }

        // Starting with the current height as the target keeps KeepAltitude idle until a routine
        // sets a new height.
        flt_targetAltitude = _transform.position.y;
        StartCoroutine( KeepAltitude() );

    }

    protected virtual void OnDestroy() {

        cscr_ObjectCache.Instance.UnregisterHeli( this );

    }

    void LateUpdate() {

        // Only a helicopter that is off the pad tilts; a landed one keeps its rotation.
        if ( hpm_mode != HelicopterMode.Landed ) {

            DefaultTwistAndTurn();

        }

    }

    #endregion

    #region Unit logic

    [ContextMenu( "StartEngine" )]
    public IEnumerator StartEngine() {

        // An enabled main rotor counts as already running, so the sound and the rotors are not
        // started twice and there is no wait.
        if ( mtr_mainRotor.enabled ) { 
            
            yield break; 
        
        }

        cscr_AudioManager.Instance.Play(
            ac_flight,
            _transform,
            true,
            ac_flight_volume,
            true,
            1f,
            120f,
            1f,
            true
        ); 
        mtr_mainRotor.StartIt();
        mtr_rearRotor.StartIt();
        // A caller that yields on this coroutine resumes only after the main rotor's acceleration
        // time.
        yield return new WaitForSeconds( mtr_mainRotor.flt_accelerationTime );
        
    }

    [ContextMenu( "StopEngine" )]
    public IEnumerator StopEngine() {
        
        // Both rotor stops run in parallel and are not awaited; the wait below uses the main
        // rotor's time for both.
        StartCoroutine( mtr_mainRotor.Stop() );
        StartCoroutine( mtr_rearRotor.Stop() );

        if ( ac_flight ) { 
            
            cscr_AudioManager.Instance.Stop( _transform, 1f );
        
        }

        yield return new WaitForSeconds( mtr_mainRotor.flt_accelerationTime );

    }

    #endregion

    #region Visual turn-and-twist manager

    /// <summary>
    /// Takes pitch and roll as fractions from -1 to 1 and scales them to the maximum angles. Each
    /// frame it moves at most maxRollAngle times deltaTime degrees toward them; at 60 fps that is
    /// 0.5 degrees, so a full 30 degree roll takes one second.
    /// </summary>
    private void TwistAndTurn( float relativePitch, float relativeRoll ) {

        var rot = _transform.localRotation.eulerAngles;

        relativePitch = Mathf.Clamp( relativePitch, -1, 1 );
        relativeRoll = Mathf.Clamp( relativeRoll, -1, 1 );

        const float turnDivider = 1f;

        var turnTime = maxRollAngle * Time.deltaTime / turnDivider;

        rot.x = Mathf.MoveTowardsAngle( rot.x, relativePitch * maxPitchAngle, turnTime );
        rot.z = Mathf.MoveTowardsAngle( rot.z, relativeRoll * maxRollAngle, turnTime );

        _transform.localRotation = Quaternion.Euler( rot );

        // Recording the position here makes the next frame's displacement cover exactly one frame.
        previousPosition = _transform.position;
    
    }

    private void DefaultTwistAndTurn() {

        // On the first tilted frame there is no stored position, so the displacement is zero
        // instead of the distance from the world origin.
        if ( previousPosition == Vector3.zero ) { 
            
            previousPosition = _transform.position; 
        
        }

        // Negating the previous position in local space gives this frame's movement along the
        // helicopter's own axes: z is forward and x is sideways.
        var displacement = -_transform.InverseTransformPoint( previousPosition );

        var fwd = displacement.z;
        
        fwd /= Time.deltaTime;
        // Turns the distance into a fraction of top speed: 0.2 units in 0.02 s is 10 units per
        // second, and with a top speed of 20 that gives fwd = 0.5.
        fwd /= GridObject.Mover.MaxMoveSpeed;
        
        var side = displacement.x;
        
        side /= Time.deltaTime;
        side /= GridObject.Mover.MaxMoveSpeed;

        // Wraps the frame's turn into the range -180 to 180, so 350 becomes -10, a small left
        // turn.
        var roll = Mathf.Repeat( GridObject.Mover.RotationDelta, 360f );

        if ( roll > 180f ) { 
            
            roll -= 360f; 
        
        }

        roll /= Time.deltaTime;
        roll /= GridObject.Mover.MaxTurnSpeed;

        // The roll fades as forward speed rises and flips sign above 0.8 of top speed. Example:
        // side 0.5, no turn, fwd 0 gives 0.4, which is a 12 degree roll target.
        var relativeRoll = ( side + roll ) * ( 0.8f - fwd );

        TwistAndTurn( fwd, relativeRoll );

    }

    #endregion

    #region Cruise maneuvers

    /// <summary>
    /// Paths to the destination and paths again each time the mover raises Updated. It ends within
    /// margin of the target, on Arrived, or when the target is destroyed, then restores the
    /// previous mode and removes both handlers.
    /// </summary>
    protected IEnumerator CruiseTo( Transform destination, float margin, float altitude = -1 ) {

        if ( !destination ) { 
            
            yield break; 
        
        }

        // A call made while already cruising returns at once and leaves the current target and
        // path unchanged.
        if ( hpm_mode == HelicopterMode.Cruise ) { 
            
            yield break; 
        
        }

        target = destination;

        var previousMode = ( hpm_mode == HelicopterMode.Cruise ) ? HelicopterMode.Airborne : hpm_mode;
        hpm_mode = HelicopterMode.Cruise;

        // A negative altitude, which is the default, selects flt_cruiseAltitude.
        flt_targetAltitude = ( altitude < 0 ) ? flt_cruiseAltitude : altitude;

        var doUpdate = false;

        // The handlers only set local flags that the loop polls. They must be removed using these
        // same delegate instances at the end, or later events would keep reaching this finished
        // coroutine.
        cscr_MovingGridObject.AfterUpdate afterUpdate = () => doUpdate = true;
        GridObject.Mover.Updated += afterUpdate;

        var arrived = false;
        cscr_MovingGridObject.OnArrived onArrived = () => arrived = true;
        GridObject.Mover.Arrived += onArrived;

        GridObject.Mover.SetPathTo( destination.position );

        while ( !arrived && target ) {

            // The range check uses the moving target's live position and stops the mover before
            // the path itself reports arrival.
            if ( cscr_Util.WithinRange( _transform.position, target.position, margin ) ) {

                GridObject.Mover.Stop( true );

                break;

            }

            if ( doUpdate ) {

                // If the destination is destroyed while the path is being updated, the target
                // height returns to cruise height and the mover stops.
                if ( !destination ) {

                    flt_targetAltitude = flt_cruiseAltitude;

                    GridObject.Mover.Stop( true );

                    break;

                }

                GridObject.Mover.SetPathTo( destination.position );

                doUpdate = false;

            }

            yield return null;

        }

        hpm_mode = previousMode;

        GridObject.Mover.Updated -= afterUpdate;
        GridObject.Mover.Arrived -= onArrived;

    }

    /// <summary>
    /// Grid-object overload: it aims at the closest point of the destination's footprint on the
    /// helicopter grid rather than its centre. It has no range check, so only Arrived or loss of
    /// the target ends it.
    /// </summary>
    protected IEnumerator CruiseTo( cscr_GridObject destination, cscr_GridObjectRadius margin, float altitude = -1 ) {

        if ( !destination ) { 
            
            yield break; 
        
        }

        if ( hpm_mode == HelicopterMode.Cruise ) { 
            
            yield break; 
        
        }

        target = destination.transform;

        var previousMode = ( hpm_mode == HelicopterMode.Cruise ) ? HelicopterMode.Airborne : hpm_mode;
        hpm_mode = HelicopterMode.Cruise;

        // The footprint margin is cut to a fifth before any closest point is computed; for
        // example, a radius of 10 becomes 2.
        margin.radius /= 5f;
        margin.xWidth /= 5f;
        margin.yWidth /= 5f;

        flt_targetAltitude = ( altitude < 0 ) ? flt_cruiseAltitude : altitude;

        var doUpdate = false;

        cscr_MovingGridObject.AfterUpdate afterUpdate = () => doUpdate = true;
        GridObject.Mover.Updated += afterUpdate;

        var arrived = false;
        cscr_MovingGridObject.OnArrived onArrived = () => arrived = true;
        GridObject.Mover.Arrived += onArrived;

        GridObject.Mover.SetPathTo( destination.GetClosestPointToThis( _transform.position, margin, cscr_PathManager.Instance.grid_helis, 0 ) );

        while ( !arrived && target ) {

            if ( doUpdate ) {

                if ( !destination ) {

                    flt_targetAltitude = flt_cruiseAltitude;

                    GridObject.Mover.Stop( true );

                    break;

                }

                GridObject.Mover.SetPathTo( destination.GetClosestPointToThis( _transform.position, margin, cscr_PathManager.Instance.grid_helis, 0 ) );

                doUpdate = false;

            }

            yield return null;

        }

        hpm_mode = previousMode;

        GridObject.Mover.Updated -= afterUpdate;
        GridObject.Mover.Arrived -= onArrived;

    }

    #endregion

    #region Altitude control routine

    /// <summary>
    /// Runs for the object's life and idles while at the target height or landed. Otherwise it
    /// SmoothDamps toward the target and snaps exactly onto it when it reaches or passes it, so the
    /// exact comparison in WaitForAltitude can succeed.
    /// </summary>
    protected IEnumerator KeepAltitude() {

        var currentVelocity = 0f;

        while ( true ) {

            if ( _transform.position.y == flt_targetAltitude ) { 
                
                yield return null;
                continue; 
            
            }

            if ( hpm_mode == HelicopterMode.Landed ) {
                
                yield return null;
                continue; 
            
            }

            var position = _transform.position;
            
            var up = _transform.position.y < flt_targetAltitude;
            
            if ( up ) {
                
                position.y = Mathf.SmoothDamp( 
                    position.y, 
                    flt_targetAltitude, 
                    ref currentVelocity, 
                    ( flt_targetAltitude - position.y ) / flt_maxVerticalVelocity
                );

                if ( position.y >= flt_targetAltitude ) {

                    position.y = flt_targetAltitude;
                    _transform.position = position;

                }

            }
            
            else {

                // Going down mirrors the target the same distance above the current height, damps
                // toward that point and subtracts the step. At 30 heading for 10 the mirror is 50;
                // a damp step to 30.5 puts the helicopter at 29.5. The velocity variable is shared
                // by both directions.
                var mirroredAltitude = position.y + ( position.y - flt_targetAltitude );
                
                position.y -= Mathf.SmoothDamp( 
                    position.y, 
                    mirroredAltitude, 
                    ref currentVelocity, 
                    ( mirroredAltitude - position.y ) / flt_maxVerticalVelocity  
                ) - position.y;
                
                if ( position.y <= flt_targetAltitude ) {
                
                    position.y = flt_targetAltitude;
                    _transform.position = position;
                
                }
            
            }

            _transform.position = position;

            yield return null;

        }

    }

    #endregion

    #region Landing routine specific for helicopters involved in tricky maneuvering

    /// <summary>
    /// Starts the engine, switches to Airborne so KeepAltitude acts, and climbs to helipad height +
    /// 20 units. It finishes only after the climb and the delayed unparenting both
    /// end.
    /// </summary>
    protected virtual IEnumerator TakeOff() {

        if ( hpm_mode != HelicopterMode.Landed ) { 
            
            yield break; 
        
        }

        yield return StartCoroutine( StartEngine() );

        var unparented = false;

        // Unparenting finishes one second after this point, while the climb below has already
        // begun; the callback flag lets the method wait for whichever ends later.
        StartCoroutine( DisconnectFromParent( (done) => {

            unparented = done;

        }));

        hpm_mode = HelicopterMode.Airborne;

        // Climbs to 20 units above the helipad anchor, measured from the anchor's world height.
        flt_targetAltitude = thp_helipad.AnchorPosition.position.y + 20f;

        yield return StartCoroutine( WaitForAltitude() );

        while ( !unparented ) {
            
            yield return null; 
        
        }

    }

    protected IEnumerator WaitForAltitude() {

        // Exact float equality, which holds only because KeepAltitude snaps the height onto the
        // target.
        while ( _transform.position.y != flt_targetAltitude ) {
            
            yield return null; 
        
        }

    }

    /// <summary>
    /// Reports false at once, then, after one more second parented to the helipad, detaches and
    /// reports true.
    /// </summary>
    private IEnumerator DisconnectFromParent( Action<bool> isDone ) {
        
        isDone( false );
        
        yield return new WaitForSeconds( 1f );

        _transform.parent = null;
        
        isDone( true );

    }

    /// <summary>
    /// Parents to the helipad anchor so it moves with it, then descends to anchor height and starts
    /// the busy timer. It then marks itself Landed and either stops the engines or waits out the
    /// restock time. Example: restock 3 plus extra 1 gives a 4 second timer when the engines stay
    /// on.
    /// </summary>
    private IEnumerator Land() {

        _transform.parent = thp_helipad.AnchorPosition;

        flt_targetAltitude = thp_helipad.AnchorPosition.position.y;

        yield return StartCoroutine( WaitForAltitude() );

        // Read once so the timer length and the branch below agree, since a subclass may compute
        // this property from a live target search.
        var stopEngines = this.stopEngines;

        var timerTime = ( stopEngines ) ? mtr_mainRotor.flt_accelerationTime : flt_restockTime;
        timerTime += extraRestockTime;

		if( bt_timer )
            StartCoroutine( bt_timer.WaitForSeconds( timerTime ) );

        // Set only after the descent ends; from here on KeepAltitude and the tilt stay idle.
        hpm_mode = HelicopterMode.Landed;

        if ( stopEngines ) {

            GridObject.Mover.Stop( true );
            yield return StartCoroutine( StopEngine() );

        }

        else {

            yield return new WaitForSeconds( flt_restockTime );

        }

    }

    /// <summary>
    /// Cruises the heli to the helipad where it is landing
    /// </summary>
    protected IEnumerator Recall() {

        // A temporary marker at the anchor's x and z but at the current height, parented to the
        // anchor so it follows the helipad; it is destroyed after the maneuver.
        var highLanding = new GameObject { name = "HighLandingPosition" }.transform;

        var highLandingPosition = thp_helipad.AnchorPosition.position;
        highLandingPosition.y = _transform.position.y;

        highLanding.parent = thp_helipad.AnchorPosition;
        highLanding.position = highLandingPosition;
        highLanding.localRotation = Quaternion.identity;

        // Because the mode is Maneuver when CruiseTo starts, CruiseTo restores Maneuver; Maneuver
        // then sees its own mode and restores Airborne afterwards.
        hpm_mode = HelicopterMode.Maneuver;

        yield return StartCoroutine( CruiseTo( highLanding, 10f ) );
        yield return StartCoroutine( Maneuver( highLanding ) );

        Destroy( highLanding.gameObject );

        yield return StartCoroutine( Land() );

    }

    #endregion

    #region Maneuver

    /// <summary>
    /// Docks onto the target. It parents to it, sets the target height to the target's height, then
    /// slides the local x and z offset to zero and the local yaw to 0 at the mover's speeds. It
    /// ends when aligned or when either parent or target is gone, then restores the old parent and
    /// mode.
    /// </summary>
    protected IEnumerator Maneuver( Transform target, cscr_Unit aiunit = null ) {

        var modeToBeRestored = ( hpm_mode == HelicopterMode.Maneuver ) ? HelicopterMode.Airborne : hpm_mode;

        hpm_mode = HelicopterMode.Maneuver;

        var oldParent = _transform.parent;

		// When a unit is given, its engine is stopped before docking onto it.
		if( aiunit != null ) aiunit.StopEngine();

        _transform.parent = target;

        flt_targetAltitude = target.position.y;

        var localPos = _transform.localPosition;
        var localPosFlat = localPos.ToFlat2D();

        var localRot = _transform.localRotation;
        var euler = localRot.eulerAngles;
        
        // Ends once the flat offset is exactly zero, which MoveTowards reaches exactly, and the
        // yaw is within 0.1 degrees of 0.
        while ( _transform.parent && target 
            && ( localPosFlat != Vector2.zero || Mathf.Abs( Mathf.DeltaAngle( ( euler = localRot.eulerAngles ).y, 0 ) ) > 0.1f ) 
        ) {

            // Only x and z move; the local height captured before the step is written back.
            _transform.localPosition = Vector2.MoveTowards( localPosFlat, Vector2.zero, Time.deltaTime * GridObject.Mover.MaxMoveSpeed )
                .ToVector3Y( localPos.y );
            _transform.localRotation = Quaternion.Euler(
                euler.x, 
                Mathf.MoveTowardsAngle( euler.y, 0, Time.deltaTime * GridObject.Mover.MaxTurnSpeed ), 
                euler.z
            );

            localPos = _transform.localPosition;
            localPosFlat = localPos.ToFlat2D();
            localRot = _transform.localRotation;
            euler = localRot.eulerAngles;

            yield return null;

        }

        _transform.parent = oldParent;

        hpm_mode = modeToBeRestored;

    }

    #endregion

    #region Generalization

    /// <summary>
    /// Copies the name, top move speed, cruise altitude, vertical speed and restock time from
    /// UpgradeTo into this live instance.
    /// </summary>
    public virtual void Upgrade() {

        name = UpgradeTo.name;

        var mover = UpgradeTo.GetComponent<cscr_MovingGridObject>();

        GridObject.Mover.maxMoveSpeed = mover.maxMoveSpeed;
        flt_cruiseAltitude = UpgradeTo.flt_cruiseAltitude;
        flt_maxVerticalVelocity = UpgradeTo.flt_maxVerticalVelocity;
        flt_restockTime = UpgradeTo.flt_restockTime;

    }

    #endregion

}
