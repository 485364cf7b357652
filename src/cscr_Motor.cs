/*
 * Spins the transform at an angular velocity eased between two values over flt_accelerationTime
 * seconds. StartIt ramps from rest to vct3_maxAngularVelocity, Stop ramps from the current speed
 * to zero and then disables the component, and UpgradeFrom copies another motor's ramp state so
 * the spin carries on.
 */
using System.Collections;

using UnityEngine;

public class cscr_Motor:MonoBehaviour {
  public Vector3 vct3_maxAngularVelocity;
  public Space   spc_space     =Space.Self;
  public float   flt_accelerationTime=3;

  protected Transform _transform;

  Vector3 vct3_angularVelocity;
  Vector3 vct3_targetAngularVelocity;
  float   flt_timer;

  Vector3 vct3_from;
  Vector3 vct3_to;

  void Awake() {
    _transform=transform;
  }

  void Update() {
    if(cscr_Flags.Paused) {
      return;
    }
    flt_timer               +=Time.deltaTime;
    // The ratio is clamped at 1 once flt_accelerationTime has passed; at 1.5 of 3 seconds it gives
    // 0.5, halfway between from and to.
    var a                    =Mathf.SmoothStep(0,1,flt_timer/flt_accelerationTime);
    vct3_angularVelocity     =Vector3.Lerp(vct3_from,vct3_to, a);
    _transform.Rotate(vct3_angularVelocity*Time.deltaTime,spc_space);
  }

  public void StartIt() {
    enabled                  =true;
    flt_timer                =0;
    vct3_from                =Vector3.zero;
    vct3_to                  =vct3_maxAngularVelocity;
  }

  /// <summary>
  /// Its body runs only when iterated, as with StartCoroutine.
  /// </summary>
  public IEnumerator Stop()
  {
    flt_timer                =0;
    // Eases down from the current speed, which is below the top speed while still spinning up.
    vct3_from                =vct3_angularVelocity;
    vct3_to                  =Vector3.zero;

    yield return new WaitForSeconds(flt_accelerationTime);

    enabled                  =false;
  }

  public void UpgradeFrom(cscr_Motor preUpgrade) {
    if(preUpgrade==null) {
      return;
    }

    vct3_from                =preUpgrade.vct3_from;
    vct3_to                  =preUpgrade.vct3_to;
    vct3_angularVelocity     =preUpgrade.vct3_angularVelocity;
    vct3_targetAngularVelocity
                             =preUpgrade.vct3_targetAngularVelocity;
    flt_timer                =preUpgrade.flt_timer;
    // Rotation is copied too, so the new motor continues from the same orientation.
    _transform.localRotation =preUpgrade._transform.localRotation;
  }
}
