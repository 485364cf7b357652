/*
 * Pairs a texture with how long it stays shown. The GUI subclass hides Image with a Texture2D
 * field and also passes the same image to the base field.
 */
using UnityEngine;

[System.Serializable]
public class cscr_AnimationFrame
{
	public Texture Image;
	public float FrameTime;

    public cscr_AnimationFrame(Texture image, float frameTime)
    {
        this.Image = image;
        this.FrameTime = frameTime;
    }
}

public sealed class cscr_GUIAnimationFrame : cscr_AnimationFrame
{
    public new Texture2D Image;

    public cscr_GUIAnimationFrame(Texture2D image, float frameTime)
        : base(image, frameTime)
    {
        this.Image = image;
    }
}
