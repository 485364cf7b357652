/*
 * Accumulates time on a component, and every instance lives on one "Timers" GameObject that
 * CreateTimer makes and keeps across scene loads. The FrameStep coroutine, started in OnEnable,
 * adds scaled deltaTime while the timer runs. StartTimer zeroes Time and counts a run, and Reset
 * stops the timer. Callers poll IsComplete, which is also true for a stopped timer.
 */
using System.Collections;
using UnityEngine;

public class cscr_Timer : MonoBehaviour
{
    private static GameObject timerObj;

    [SerializeField]
    private string timerName;
    private bool isRunning;

    public float Time { get; protected set; }

    public float Percentage
    {
        get { return NormalPercentage * 100f; }
    }

    public float NormalPercentage
    {
        // For example, Time 3 of TotalTime 4 gives 0.75, so Percentage returns 75.
        get { return Mathf.Clamp01(Time / TotalTime); }
    }

    public float TotalTime { get; set; }

    public uint RunCount { get; private set; }

    public bool IsRunning
    {
        get { return isRunning; }
        set { isRunning = value; }
    }

    public bool IsComplete {
        // A stopped timer counts as complete, so pollers treat stopping and expiry alike.
        get { return !isRunning || Time >= TotalTime; }
    }

    public void Reset()
    {
        Time = 0;
        IsRunning = false;
    }

    public void Reset(float newTotalTime)
    {
        TotalTime = newTotalTime;
        Reset();
    }

    public void ResetRunCount()
    {
        RunCount = 0;
    }

    public void StartTimer()
    {
        Time = 0;
        IsRunning = true;
        // RunCount grows on every start, including restarts, until ResetRunCount is called.
        ++RunCount;
    }

    public void StartTimer(float newTotalTime)
    {
        TotalTime = newTotalTime;
        StartTimer();
    }

    public IEnumerator WaitForComplete()
    {
        // Returns at once for a stopped timer. Otherwise it yields one frame at a time until Time
        // reaches TotalTime or the timer stops.
        while (isRunning && !IsComplete)
        {
            yield return null;
        }
    }

    public static cscr_Timer CreateTimer(string name, float totalTime, bool startImmediately, bool realtime)
    {
        // Unity's object truth test is false after the holder has been destroyed, so it is
        // recreated on the next call.
        if (!timerObj)
        {
            timerObj = new GameObject("Timers");
            DontDestroyOnLoad(timerObj);
        }

        // The realtime choice picks the subclass, whose FrameStep uses realtimeSinceStartup
        // instead of deltaTime.
        cscr_Timer timer = realtime ? timerObj.AddComponent<cscr_RealtimeTimer>() : timerObj.AddComponent<cscr_Timer>();
        timer.timerName = name;
        timer.TotalTime = totalTime;
        if (startImmediately)
        {
            timer.StartTimer();
        }

        return timer;
    }

    protected void OnEnable()
    {
        StartCoroutine(FrameStep());
    }

    protected virtual IEnumerator FrameStep()
    {
        for (; ; )
        {
            if (isRunning)
            {
                // deltaTime is scaled, so a timeScale of 0 freezes these timers.
                Time += UnityEngine.Time.deltaTime;
            } else {
                yield return null;
                continue;
            }

            yield return null;
        }
    }

    public override string ToString()
    {
        return string.Format("({0}) {1} @{2}/{3} done ({4})", GetType().Name, timerName, Time, TotalTime, isRunning ? "Running" : "Not Running");
    }
}
