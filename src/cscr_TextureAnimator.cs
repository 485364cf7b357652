/*
 * Cycles a material's mainTexture through AnimationFrames, driven by a cscr_Timer on the shared
 * Timers object. Awake creates the timer stopped with frame 0's time and Start starts it. Each
 * OnEnable launches the FrameStep coroutine, which polls the timer every frame and advances the
 * index when it expires. Subclasses override FrameStep to change the stepping rule.
 */
using System.Collections;

using UnityEngine;

[AddComponentMenu("Animations/cscr_TextureAnimator")]
public class cscr_TextureAnimator : MonoBehaviour
{
    /// <summary>
    /// Written only through currentFrame, so the material texture always matches the index once
    /// FrameStep has wrapped or held an index past the last frame.
    /// </summary>
    private int _currentFrame;
    protected cscr_Timer animationTimer;

    public bool Realtime;

    public bool Loop;
    public Material AnimatedMaterial;
    public cscr_AnimationFrame[] AnimationFrames;

    protected int currentFrame
    {
        get { return _currentFrame; }
        set
        {
            _currentFrame = value;
            // An index at or past the end leaves the texture unchanged until FrameStep wraps or
            // holds it.
            if (_currentFrame < AnimationFrames.Length) AnimatedMaterial.mainTexture = AnimationFrames[_currentFrame].Image;
        }
    }

    public void PauseAnimation()
    {
        animationTimer.IsRunning = false;
    }

    public void ResumeAnimation()
    {
        animationTimer.IsRunning = true;
    }

    private void Awake()
    {
        if ((AnimationFrames == null) || (AnimationFrames.Length == 0))
        {
            Debug.LogError("A TextureAnimator cannot have an empty frame list!");
        }

        animationTimer = cscr_Timer.CreateTimer("TextureAnimTimer", AnimationFrames[0].FrameTime, false, Realtime);
    }

    private void OnDestroy()
    {
        // The timer lives on the shared Timers object, which outlives this animator.
        Destroy(animationTimer);
    }

    private void Start()
    {
        animationTimer.StartTimer(AnimationFrames[0].FrameTime);
    }

    private void OnEnable()
    {
        StartCoroutine(FrameStep());
    }

    protected virtual IEnumerator FrameStep()
    {
        for (;;)
        {
            if (animationTimer.IsRunning)
            {
                if (animationTimer.IsComplete)
                {
                    // For example, with TotalTime 0.1 and Time 0.25, frameGain is 2 and 0.05 s is
                    // overrun.
                    int frameGain = Mathf.FloorToInt(animationTimer.Time / animationTimer.TotalTime);
                    currentFrame += frameGain;

                    if (currentFrame >= AnimationFrames.Length)
                    {
                        if (Loop)
                        {
                            // For example, 4 frames and index 5 wrap to frame 1.
                            currentFrame %= AnimationFrames.Length;
                        }
                        else
                        {
                            currentFrame = AnimationFrames.Length - 1;
                            // Resetting stops the timer, so later iterations skip stepping and the
                            // last frame stays shown.
                            animationTimer.Reset();
                            // The stopped timer is not restarted below.
                            continue;
                        }
                    }

                    // The overrun, 0.05 in the example above, is taken off the next frame's time,
                    // so late frames do not drift the animation.
                    animationTimer.StartTimer(AnimationFrames[currentFrame].FrameTime - (animationTimer.Time - (animationTimer.TotalTime * frameGain)));
                }
            }

            yield return null;
        }
    }
}
