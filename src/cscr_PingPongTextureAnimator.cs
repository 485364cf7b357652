/*
 * Replaces the texture animator's stepping with a bounce. Each timer expiry moves the index one
 * frame toward the current end, and the direction flips at both ends whatever Loop is set to. The
 * timer then restarts with the new frame's full time, so overrun is not carried over.
 */
using System.Collections;

using UnityEngine;

[AddComponentMenu("Animations/cscr_TextureAnimator")]
public sealed class cscr_PingPongTextureAnimator : cscr_TextureAnimator
{
    private bool isGoingForward;

    protected override IEnumerator FrameStep()
    {
        while (true)
        {
            if (animationTimer.IsRunning)
            {
                if (animationTimer.IsComplete)
                {
                    // isGoingForward starts false, so at frame 0 the first expiry flips it and moves
                    // on to frame 1.
                    if (isGoingForward)
                    {
                        if (currentFrame < AnimationFrames.Length - 1)
                        {
                            currentFrame++;
                        }
                        else
                        {
                            // At the last frame the direction turns and the index steps back.
                            // Mathf.Max keeps a single-frame list on index 0.
                            isGoingForward = false;
                            currentFrame = Mathf.Max(currentFrame - 1, 0);
                        }
                    }
                    else
                    {
                        if (currentFrame > 0)
                        {
                            currentFrame--;
                        }
                        else
                        {
                            isGoingForward = true;
                            // Mathf.Min keeps a single-frame list on index 0 when turning forward
                            // again.
                            currentFrame = Mathf.Min(currentFrame + 1, AnimationFrames.Length - 1);
                        }
                    }

                    animationTimer.StartTimer(AnimationFrames[currentFrame].FrameTime);
                }
            }

            yield return null;
        }
    }
}
