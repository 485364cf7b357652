/*
 * Drives the _Cutoff of its renderer's material from progress each frame, so a progress of 0.25
 * sets a cutoff of 0.75.
 */
using UnityEngine;

public class cscr_ProgressCircular : MonoBehaviour
{

    public float progress;

    void OnValidate()
    {
        // OnValidate clamps only values edited in the inspector; Update clamps again because other
        // scripts, such as cscr_LoadingBar, set progress directly.
        this.progress = Mathf.Clamp01(this.progress);
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<Renderer>().material.SetFloat("_Cutoff", 1 - Mathf.Clamp01(progress));
    }
}
