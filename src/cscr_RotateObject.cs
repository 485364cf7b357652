/*
 * Spins the object every unpaused frame around the axes flagged in rotateAxis, at a speed
 * randomised once at start, in a coroutine that yields one frame per pass.
 */
using UnityEngine;
using System.Collections;

public class cscr_RotateObject : MonoBehaviour {
    protected Transform _transform;
    public float flt_speed = 1f;
    public float flt_deviation = 0.5f;
    public Axis rotateAxis = Axis.Z;

    void Awake() {
        _transform = transform;
    }

    void Start() {
        // The jitter is applied only once: for example, speed 1 with deviation 0.5 gives a fixed
        // speed between 0.5 and 1.5.
        flt_speed = flt_speed + Random.Range(-flt_deviation, flt_deviation);
        StartCoroutine(RotateObject());
    }

    IEnumerator RotateObject() {
        while (true) {
            if (cscr_Flags.Paused) {
                yield return null;
            } else {
                var rotation = Vector3.zero;
                // Flags are tested bitwise, so a combined value turns several axes by the same
                // amount.
                if ((rotateAxis & Axis.X) == Axis.X) {
                    rotation.x = flt_speed;
                }
				
                if ((rotateAxis & Axis.Y) == Axis.Y) {
                    rotation.y = flt_speed;
                }
				
                if ((rotateAxis & Axis.Z) == Axis.Z) {
                    rotation.z = flt_speed;
                }

                // The angle is in degrees and applied once per frame.
                _transform.Rotate(rotation);
				
                yield return null;
            }
        }
    }
}
