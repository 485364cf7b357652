using UnityEngine;
using System.Collections;

/// <summary>
/// Counts unscaled real time, so it keeps advancing while Time.timeScale is 0.
/// </summary>
public sealed class cscr_RealtimeTimer : cscr_Timer
{
    private float lastFrameTime;

    private void UpdateTime()
    {
        // realtimeSinceStartup keeps growing during a pause.
        Time += UnityEngine.Time.realtimeSinceStartup - lastFrameTime;
        lastFrameTime = UnityEngine.Time.realtimeSinceStartup;
    }

    private void OnApplicationPause(bool paused)
    {
        Debug.Log("Application paused: " + paused);

        if (!paused)
        {
            // On resume a running timer adds the whole paused span at once.
            if (IsRunning) UpdateTime();
        }
    }

    protected override IEnumerator FrameStep()
    {
        // Sampled once on enable, so the first tick does not add all the time since startup.
        lastFrameTime = UnityEngine.Time.realtimeSinceStartup;

        for (; ; )
        {
            if (IsRunning)
            {
                UpdateTime();
                lastFrameTime = UnityEngine.Time.realtimeSinceStartup;
            } else {
                // Kept current, so a restart does not add the time spent stopped.
                lastFrameTime = UnityEngine.Time.realtimeSinceStartup;
                yield return null;
                continue;
            }

            yield return null;
        }
    }
}
