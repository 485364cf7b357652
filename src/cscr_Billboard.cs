/*
 * Each frame, turns the object to face the assigned camera and sets its scale from the main camera
 * container's zoom level and a slow sine pulse; it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class cscr_Billboard : MonoBehaviour {
  private Transform _transform;

  [SerializeField] private Transform tr_cam;

  void Awake() {
    _transform = this.transform;
  }

  void Update() {
    if (!tr_cam) {
      return;
    }      
    _transform.forward = -tr_cam.forward;

    //Scale
    float zoomFactor = Mathf.Clamp01(1 - cscr_CameraContainer.MainCameraContainer.ZoomLevel);
    float t = Time.timeSinceLevelLoad * 2;
    // Pulse scale swings between 0.9 and 1.1, with a period of about 3.14 seconds.
    float pulseScale = 1 + (0.1f * Mathf.Sin(t));
    Vector3 pulse = new Vector3(pulseScale, pulseScale, pulseScale);

    // With cscr_BusyTimer the multiplier is 3 instead of 10; at zoom level 0 that gives 1.5 × 3 =
    // 4.5 times the pulse.
    if (GetComponent<cscr_BusyTimer>()) {
      transform.localScale = pulse * (zoomFactor + 0.5f) * 3; 
    }
    else {
      transform.localScale = pulse * (zoomFactor + 0.5f) * 10; 
    }
  }

  public void SetCam(Camera cam) {
    tr_cam = cam.transform;
  }
}
