/*
 * Runs an assault helicopter that waits on its helipad, looks for units with pirates inside the
 * pad's range ring, takes off, cruises to a target, docks and hands boarding to the assault
 * component. It returns, lands and unloads when its captives are full, when it stays without a
 * target for noTargetTime while airborne, or when the target runs out of pirates. Other
 * helicopters see a target as claimed through AssaultTargeting and Heli_AssaultedBy; FreeTarget
 * releases these claims. Idle is started from OnEnable and loops forever.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

[RequireComponent(typeof (cscr_AssaultComponent))]
public class cscr_Helicopter_Assault : cscr_Helicopter, IAssaulter {

    private const int lym_targetMask = 278528;

    private cscr_Unit unitTarget;

    /// <summary>
    /// Reused buffer returned by FindTargetsInRange; every call clears and refills it, so a caller
    /// must not keep it across calls.
    /// </summary>
    private readonly List<cscr_Unit> lst_targets = new List<cscr_Unit>( 20 );

    public cscr_AssaultComponent ascom_assault { get; private set; }
    /// <summary>
    /// True when nothing is in range, so Land shuts the engines down only if there is no target to
    /// leave for at once.
    /// </summary>
    protected override bool stopEngines { get { return FindTarget() == null; } }

    /// <summary>
    /// Landing time is extended by the assault component's crew fade time.
    /// </summary>
    public override float extraRestockTime { get { return ascom_assault.flt_guysFadeTime; } }
    public AssaultType Type { get { return AssaultType.Helicopter; } }

    protected override void Awake() {

        base.Awake();

        ascom_assault = GetComponent<cscr_AssaultComponent>();
        // Back-reference the assault component uses to reach this helicopter.
        ascom_assault.ias_assaulter = this;

    }

	protected override void OnDestroy() { 
		
		base.OnDestroy(); 
		// Releases any claim this helicopter holds, so other helicopters can pick the target.
		FreeTarget();
	}

    void OnEnable() {

        StartCoroutine( Idle() );

    }

    #region Assault logic

    public IEnumerator Idle() {

        if ( hpm_mode == HelicopterMode.Landed ) { 
            
            // A landed helicopter's main rotor is disabled so StartEngine does not treat it as
            // already running.
            mtr_mainRotor.enabled = false;
        
        }

        // FindTarget and the landing routines need the helipad, so nothing starts until one is
        // assigned.
        while ( !thp_helipad ) { 
            
            yield return null;
        
        }

        while ( true ) {

            // Each pass begins by dropping the previous target and stopping an airborne mover.
            FreeTarget();

            unitTarget = null;

            if ( hpm_mode != HelicopterMode.Landed ) { 

	            GridObject.Mover.Stop( true );

            }

            yield return null;

            var startTime = Time.time;

            var recall = false;

            while ( true ) {

                // While landed, the timer restarts every frame, so only an airborne helicopter can
                // reach noTargetTime. Example: airborne with no target from t = 100 means a recall
                // at t = 105.
                if ( hpm_mode == HelicopterMode.Landed ) {

                    startTime = Time.time;

                }

                timeWithoutTarget = Time.time - startTime;

                if ( timeWithoutTarget >= noTargetTime ) { 
                    
                    recall = true;

                    break;
                
                }

				if( cscr_Flags.Paused ) {

					yield return null;
					continue;

				}

                unitTarget = FindTarget();

                // The assault component receives each search result, including null.
                ascom_assault.un_target = unitTarget;

				if ( !unitTarget ) {
                
                    yield return new WaitForSeconds( flt_targetSearchInterval );

                    continue;

                }

                break;

            }

            if ( !recall ) {

                if ( !unitTarget ) { 

                    continue;
			
                }

                // The claim is made before takeoff so other helicopters' searches skip this unit.
                unitTarget.AssaultTargeting = true;

                yield return StartCoroutine( TakeOff() );
            
                if ( !unitTarget || unitTarget.AssaultBoarding ) {

                    unitTarget.AssaultTargeting = false;

                    continue;

                }

                var restart = false;

                // Ends naturally when the target has no pirates left or the captive limit is
                // reached; that path falls through to the recall and unload below.
                while ( unitTarget
                    && unitTarget.RemainingPirates > 0 
                    && ascom_assault.int_currentPiratesAboard < ascom_assault.int_maxCaptives
                ) {

                    yield return null;

                    if( cscr_Flags.Paused ) {

                        continue;

                    }

                    if ( unitTarget.RemainingPirates > 0 ) {

                        // Cruises onto the target with zero margin at cruise height, then docks
                        // onto the unit's Handle.
                        yield return StartCoroutine( CruiseTo( unitTarget.GridObject, cscr_GridObjectRadius.Zero, flt_cruiseAltitude ) );
                
                        if ( unitTarget && unitTarget.RemainingPirates > 0 ) {

                            GridObject.Mover.CanMove = true;

                            unitTarget.Heli_AssaultedBy = this;

                            unitTarget.StopEngine();   
                     
                            yield return StartCoroutine( Maneuver( unitTarget.Handle, unitTarget ) );

                        }

                    }

                    if ( !unitTarget ) { 
                    
                        restart = true;

                        break;
                
                    }

                    if ( unitTarget.RemainingPirates == 0 ) {

                        FreeTarget();

                        restart = true;

                        break;

                    }

                    // determine target type
                    cscr_CivilianUnit civ_target = null;
                    cscr_AIUnit enemy_target = null;

                    // Civilian units use the ship branch and AI units the enemy branch; a unit of
                    // neither type skips both.
                    civ_target = unitTarget as cscr_CivilianUnit;

                    if ( civ_target == null ) {
                
                        enemy_target = unitTarget as cscr_AIUnit;

                    }

                    // Ship
                    if ( civ_target != null 
                        && civ_target.State != Civ_State.Boarded 
                    ) {
                
                        yield return StartCoroutine( WaitForAltitude() );
                
                        // Marked Boarded for the duration of the assault and returned to Default
                        // afterwards; a unit already Boarded skips this branch.
                        civ_target.State = Civ_State.Boarded;

                        if ( civ_target ) {

                            civ_target.Heli_AssaultedBy = this;

                        }

                        yield return StartCoroutine( ascom_assault.AssaultLargeShip( unitTarget ) );

                        civ_target.State = Civ_State.Default;
                
                    }

                    // Enemy
                    else if ( enemy_target != null
                        && unitTarget.RemainingPirates > 0
                    ) {

                        // Mothership always works in large
                        if ( enemy_target.bool_isMotherShip ) {
					
                            yield return StartCoroutine( WaitForAltitude() );

                            hpm_mode = HelicopterMode.Assault;

                            if ( enemy_target ) {

                                enemy_target.Heli_AssaultedBy = this;

                            }

                            yield return StartCoroutine( 
                                ascom_assault.AssaultLargeShip( enemy_target )
                            );

                            FreeTarget();

                            hpm_mode = HelicopterMode.Airborne;

                        }

                        // Fighters are small
                        else {
					
                            yield return StartCoroutine( WaitForAltitude() );

                            hpm_mode = HelicopterMode.Assault;

                            if ( enemy_target ) {

                                enemy_target.Heli_AssaultedBy = this;

                            }

                            yield return StartCoroutine( 
                                ascom_assault.AssaultSmallShip( enemy_target )
                            );

                            FreeTarget();

                            hpm_mode = HelicopterMode.Airborne;

                        }

                    }

                    // Releases the claim after each round. A missing, destroyed or dying enemy
                    // target sends the outer loop back to searching without landing.
                    FreeTarget();

                    if ( !unitTarget || unitTarget.IsDestroyed || ( unitTarget == enemy_target && enemy_target.IsAboutToDie ) ) { 
                        restart = true;
                        break; 
                    }

                }

                if ( restart ) {

                    continue;

                }

            }

            // Flies back, lands on the pad, then unloads the captives before the next search.
            yield return StartCoroutine( Recall() );

            yield return StartCoroutine( ascom_assault.Unload() );

        }

    }

    /// <summary>
    /// Plays the crew loading animation and waits for its fade before the normal takeoff; it does
    /// nothing unless landed.
    /// </summary>
    protected override IEnumerator TakeOff() {

        if ( hpm_mode != HelicopterMode.Landed ) {

			yield break;

		}

        ascom_assault.LoadAnimation( 0, ascom_assault.flt_guysFadeTime );

        while ( ascom_assault.isFading( 0 ) ) {

			yield return null;

		}

        yield return StartCoroutine( base.TakeOff() );

    }

    #endregion

    #region Target finding

    /// <summary>
    /// Finds the target
    /// </summary>
    public cscr_Unit FindTarget() {

        // The first eligible civilian wins at once. Otherwise the last eligible mothership seen is
        // returned, then the last small enemy. The helipad's range indicator is set to whether
        // anything was found.
        var potentialTargets = FindTargetsInRange();

        cscr_CivilianUnit ship = null;
        cscr_AIUnit enemyLarge = null;
        cscr_AIUnit enemySmall = null;

        foreach ( var unit in potentialTargets ) {
            
            // Skips destroyed, inactive or empty units and any already being boarded or claimed.
            if ( !unit || !unit.gameObject.activeSelf || unit.RemainingPirates <= 0 
                || unit.AssaultBoarding || unit.AssaultTargeting ) {

                continue;
            }

            var civ = unit as cscr_CivilianUnit;
            var ai = unit as cscr_AIUnit;

            if ( civ && !civ.AssaultBoarding && !civ.AssaultTargeting ) {

                ship = civ;

                break;

            }

            if ( ai ) {

                // AI units that are docking, invalid targets for this helipad, or already claimed
                // are skipped.
                if ( ai.es_state == EnemyState.Docking || !cscr_Targeter.IsValidTarget( ai, thp_helipad ) 
                    || ai.AssaultTargeting ) {

                    continue;
                }

                if ( ai.bool_isMotherShip ) {

                    enemyLarge = ai;

                }

                else {

                    enemySmall = ai;

                }

            }

        }

        if ( enemySmall == null && ship == null && enemyLarge == null ) {

            if ( thp_helipad.rangeIndicator ) {

                thp_helipad.rangeIndicator.SetInRange( false );

            }

            return null;

        }

        if ( thp_helipad.rangeIndicator ) {

            thp_helipad.rangeIndicator.SetInRange( true );

        }

        return ship != null ? ship : ( enemyLarge != null ? enemyLarge : enemySmall );

    }

    /// <summary>
    /// Keeps units whose flat x and z distance from the helipad lies between its minimum and
    /// maximum range; civilians are added before AI units.
    /// </summary>
    public IEnumerable<cscr_Unit> FindTargetsInRange() {

        lst_targets.Clear();

        foreach ( var civUnit in cscr_ObjectCache.Instance.roc_civUnits ) {
            
            if ( cscr_Util.WithinRange( 
                    thp_helipad._transform.position.ToFlat2D(),
                    civUnit._transform.position.ToFlat2D(),
                    thp_helipad.flt_minRange, 
                    thp_helipad.flt_maxRange 
                ) ) {

                lst_targets.Add( civUnit );

            }

        }

        foreach ( var aiUnit in cscr_ObjectCache.Instance.roc_aiUnits ) {

            if ( cscr_Util.WithinRange( 
                    thp_helipad._transform.position.ToFlat2D(),
                    aiUnit._transform.position.ToFlat2D(),
                    thp_helipad.flt_minRange, 
                    thp_helipad.flt_maxRange 
                ) ) {

                lst_targets.Add( aiUnit );

            }

        }
 
        return lst_targets;

    }

    #endregion

    #region Generalization

    public override void Upgrade() {

        // After the shared copy, an assault source also upgrades the assault component and moves
        // UpgradeTo one step down the chain, so the next call uses the next tier.
        base.Upgrade();

        var up = UpgradeTo as cscr_Helicopter_Assault;

        if ( !up ) {
            
            return;
        
        }

        ascom_assault.UpgradeTo( up.GetComponent<cscr_AssaultComponent>() );

        UpgradeTo = UpgradeTo.UpgradeTo;

    }

    /// <summary>
    /// Releases the target only when this heli holds it, leaving other helis' claims alone; a target
    /// no heli boards yet was claimed at takeoff, so its targeting flag is released too.
    /// </summary>
    private void FreeTarget() {

        if ( unitTarget && unitTarget.Heli_AssaultedBy == this ) {

            unitTarget.Heli_AssaultedBy = null;
			unitTarget.AssaultTargeting = false;

        }

        else if ( unitTarget && !unitTarget.AssaultBoarding ) {

            unitTarget.AssaultTargeting = false;

        }

    }

    #endregion

    #region Pirate comms

    /// <summary>
    /// Ends at once without using the given pirates.
    /// </summary>
    public IEnumerator TakePirates( cscr_Pirate[] pirates ) {

        yield break;

    }

    #endregion

}
