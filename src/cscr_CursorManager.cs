/*
 * Drives the hardware cursor each frame, showing either a fixed cross image or the current frame
 * of a looping animation built from the texture list. Update calls Cursor.SetCursor only when the
 * chosen image changes, comparing against the previous frame and mode kept in two fields.
 */
using UnityEngine;
using System.Linq;

public sealed class cscr_CursorManager : MonoBehaviour
{
    public Texture2D[] txt2D_cursorFrames;
    public Texture2D txt2D_cursorCrossImage;
    public bool bool_DrawCrossCursor;

    public const float flt_cursorAnimSpeed = 0.4f;

    private cscr_AnimatedGUIElement anim_cursorAnimation;
    private cscr_GUIAnimationFrame fr_lastCursorFrame;
    private bool bool_crossLastFrame;

    private void Start()
    {
        // Each texture becomes one frame shown for flt_cursorAnimSpeed, kept in array order.
        anim_cursorAnimation = new cscr_AnimatedGUIElement(true, true, txt2D_cursorFrames.ToList().ConvertAll(delegate(Texture2D texture)
        {
            return new cscr_GUIAnimationFrame(texture, flt_cursorAnimSpeed);    
        }).ToArray());

        anim_cursorAnimation.BeginAnimation();
    }

    private void OnDestroy()
    {
        // Null when Start never ran.
        if (anim_cursorAnimation != null)
        {
            anim_cursorAnimation.ReleaseAnimation();
        }
    }

    private void Update()
    {
        cscr_GUIAnimationFrame frame = anim_cursorAnimation.CurrentFrame;
        if (bool_DrawCrossCursor)
        {
            // The cross is set once, on the frame the mode switches to it.
            if (!bool_crossLastFrame)
            {
                Cursor.SetCursor(txt2D_cursorCrossImage, Vector2.zero, CursorMode.Auto);
            }
        }
        else if (bool_crossLastFrame || frame != fr_lastCursorFrame)
        {
            // Leaving cross mode re-applies the animation frame even if it has not advanced,
            // because the cross image had replaced it.
            Cursor.SetCursor(frame.Image, Vector3.zero, CursorMode.Auto);
        }
        fr_lastCursorFrame = frame;
        // Recorded after the checks so the next Update compares against this frame's state.
        bool_crossLastFrame = bool_DrawCrossCursor;
    }
}
