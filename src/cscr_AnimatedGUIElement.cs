/*
 * Animates a GUI element from a list of frames, each with its own display time, using a cscr_Timer
 * on the shared Timers object. Reading CurrentFrame is what advances the animation: when the timer
 * has expired, the getter moves the index and restarts the timer for the new frame. The caller
 * starts playback with BeginAnimation or RestartAnimation and frees the timer with
 * ReleaseAnimation. The ping-pong subclass replaces the stepping rule.
 */
using UnityEngine;

public class cscr_AnimatedGUIElement
{
    protected readonly cscr_Timer animationTimer;
    protected readonly cscr_GUIAnimationFrame[] frames;
    protected readonly bool loop;
    protected int currentFrame;

    public cscr_AnimatedGUIElement(bool realtime, bool loop, params cscr_GUIAnimationFrame[] frames)
    {
        this.loop = loop;
        this.frames = frames;

        // currentFrame is still 0 here, so the first timer length is frame 0's time. The timer is
        // created stopped and runs only after BeginAnimation.
        animationTimer = cscr_Timer.CreateTimer("AnimatedGUITimer", frames[currentFrame].FrameTime, false, realtime);
    }

    public virtual cscr_GUIAnimationFrame CurrentFrame
    {
        get
        {
            if (animationTimer.IsComplete)
            {
                // Counts how many whole frame lengths have passed since the last read. For
                // example, with TotalTime 0.5 and Time 1.2, frameGain is 2 and 0.2 s is left over.
                int frameGain = Mathf.FloorToInt(animationTimer.Time / animationTimer.TotalTime);
                currentFrame += frameGain;

                if (currentFrame >= frames.Length)
                {
                    if (loop)
                    {
                        // With looping, the index wraps, so 5 frames and index 6 give frame 1.
                        currentFrame %= frames.Length;
                    }
                    else
                    {
                        // Without looping, the index stays on the last frame.
                        currentFrame = frames.Length - 1;
                    }
                }

                // The leftover from the example above (0.2 s) is taken off the next frame's time,
                // so a late read does not stretch the animation.
                animationTimer.StartTimer(frames[currentFrame].FrameTime - (animationTimer.Time - (animationTimer.TotalTime * frameGain)));
            }

            return frames[currentFrame];
        }
    }

    public bool IsComplete
    {
        // True only for a non-looping element that has reached its last frame, so a looping
        // element never reports completion.
        get { return !loop && (currentFrame == frames.Length - 1); }
    }

    public bool IsRunning
    {
        get { return animationTimer.IsRunning; }
    }

    public void BeginAnimation()
    {
        animationTimer.StartTimer();
    }

    public void RestartAnimation()
    {
        currentFrame = 0;
        BeginAnimation();
    }

    public void StopAnimation()
    {
        animationTimer.IsRunning = false;
    }

    /// <summary>
    /// Removes the timer from the shared Timers object, which outlives the element's owner.
    /// </summary>
    public void ReleaseAnimation()
    {
        Object.Destroy(animationTimer);
    }
}

/// <summary>
/// Moves the index one step per timer expiry and reverses at either end. Without looping, it stays
/// at the end it reached. Unlike the base class, it carries over no overrun time.
/// </summary>
public sealed class cscr_AnimatedPingPongGUIElement : cscr_AnimatedGUIElement
{
    private bool isGoingForward;

    public cscr_AnimatedPingPongGUIElement(bool realtime, bool loop, params cscr_GUIAnimationFrame[] frames)
        : base(realtime, loop, frames)
    {
        // The index starts out rising.
        isGoingForward = true;
    }

    public override cscr_GUIAnimationFrame CurrentFrame
    {
        get
        {
            if (animationTimer.IsComplete)
            {
                if (isGoingForward)
                {
                    if (currentFrame < frames.Length - 1)
                    {
                        currentFrame++;
                    }
                    else if (loop)
                    {
                        isGoingForward = false;
                        // Mathf.Max keeps a single-frame list at index 0 instead of going
                        // negative.
                        currentFrame = Mathf.Max(currentFrame - 1, 0);
                    }
                }
                else
                {
                    if (currentFrame > 0)
                    {
                        currentFrame--;
                    }
                    else if (loop)
                    {
                        isGoingForward = true;
                        currentFrame = Mathf.Min(currentFrame + 1, frames.Length - 1);
                    }
                }

                // The next timer gets the full frame time, and time past the expiry is dropped.
                animationTimer.StartTimer(frames[currentFrame].FrameTime);
            }

            return frames[currentFrame];
        }
    }
}
