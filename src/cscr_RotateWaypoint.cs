/*
 * Each unpaused frame, overwrites the waypoint marker's rotation and scale using level time and
 * camera zoom.
 */
using UnityEngine;

public class cscr_RotateWaypoint : MonoBehaviour
{
    protected Transform _transform;
    public float flt_speed = 1f;
    public float flt_deviation = 0.5f;
    public AxisWaypoint rotateAxis = AxisWaypoint.Z;
	
    void Awake(){
        _transform = transform;
    }

    void Update()
    {
        if (cscr_Flags.Paused) {
            return;
        }
        float zoomScale = Mathf.Clamp01(1.0f - cscr_CameraContainer.MainCameraContainer.ZoomLevel);
        float t = Time.timeSinceLevelLoad * 2f;
        // t grows by 2 per second, so the scale pulses between 0.9 and 1.1 about every 3.14
        // seconds.
        float pulseScale = 1f + 0.1f* Mathf.Sin(t);

        // The marker is tilted -90 degrees on X and spun about Y at 40 degrees per second.
        Quaternion rotation = Quaternion.Euler(-90f, t*20f, 0f);
        Vector3 scale = new Vector3 (pulseScale, pulseScale, pulseScale);

        transform.rotation = rotation;
        // At ZoomLevel 0 the factor is 1.5 × 0.05 = 0.075, and at ZoomLevel 1 or above it drops to
        // 0.025.
        transform.localScale = scale * (zoomScale + 0.5f) * 0.05f;
    }
}
