/*
 * A progress toast that stays hidden until the WaitForSeconds coroutine shows it, fills its
 * circular progress from 0 to 1 over the given time, then resets and hides it. Awake points the
 * parent billboard at the camera container's camera.
 */
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class cscr_BusyTimer : MonoBehaviour
{
    public cscr_ProgressCircular pc_progress;
    public bool bool_playWhenPaused;

    private void Awake()
    {
        cscr_Util.GetComponentInParents<cscr_Billboard>(this).SetCam(((Object.FindObjectOfType(typeof(cscr_CameraContainer))) as cscr_CameraContainer).camera);
        //don't show the toast by default
        gameObject.SetActive(false);
    }

    public IEnumerator WaitForSeconds(float seconds)
    {
        var startTime = Time.time;
        pc_progress.progress = 0;
        gameObject.SetActive(true);

        while ((Time.time - startTime) < seconds)
        {
            //If the game is paused and bool_playWhenPaused is not set, hold the timer
            if (cscr_Flags.Paused && !bool_playWhenPaused)
            {
                // Moving the start forward by each paused frame's time holds elapsed time fixed;
                // for a 4 second wait paused at 1 second, progress stays at 0.25 until play
                // resumes.
                startTime += Time.deltaTime;
            }

            pc_progress.progress = (Time.time - startTime) / seconds;
            yield return null;
        }

        pc_progress.progress = 1;
        yield return null;

        pc_progress.progress = 0;
        gameObject.SetActive(false);

    }
}
