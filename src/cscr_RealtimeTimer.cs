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
            // On resume the whole paused span is added at once, even when IsRunning is false.
            UpdateTime();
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
                yield return null;
                continue;
            }

            yield return null;
        }
    }
}
