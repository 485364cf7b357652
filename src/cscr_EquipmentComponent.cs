/*
 * Drives a list of Animation objects by index, with two dictionaries keyed by Animation that mark
 * whether each is fading or playing. LoadAnimation activates and fades one in, PlayAnimation plays
 * it once and clears its playing flag after the clip's length, optionally unloading it, and
 * UnLoadAnimation fades it out and then deactivates it. An index at or past the array length is
 * ignored, and callers poll isPlaying and isFading. Awake must run before any of these, as the
 * dictionaries are made there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//Contains animations
public abstract class cscr_EquipmentComponent : MonoBehaviour
{
	public Animation[] animations;
	private Dictionary<Animation, bool> fadingAnimations;
	private Dictionary<Animation, bool> playingAnimations;
	
	protected virtual void Awake()
	{
		fadingAnimations = new Dictionary<Animation, bool>(animations.Length);
		for (int a = 0; a < animations.Length; a++)
		{
			// Dictionary.Add throws on a duplicate key, so each Animation may appear only once in
			// the array.
			fadingAnimations.Add(animations[a], false);
		}
		playingAnimations = new Dictionary<Animation, bool>(animations.Length);
		for (int a = 0; a < animations.Length; a++)
		{
			playingAnimations.Add(animations[a], false);
		}
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
	
	public bool isPlaying(int index)
	{
		if (animations.Length <= index)
			return false;
		Animation ani = animations[index];
		return playingAnimations[ani];
	}
	
	public bool isFading(int index)
	{
		if (animations.Length <= index)
			return false;
		Animation ani = animations[index];
		return fadingAnimations[ani];
	}
	
	public void LoadAnimation(int index, float fadeTime, Transform parent = null)
	{
		if (animations.Length <= index)
			return;
        
		Animation ani = animations[index];
        if (parent != null)
        {
            ani.transform.position = parent.position;
        }
		
		// An object that is already active is only moved, not faded in again.
		if (ani.gameObject.activeInHierarchy)
		{
			return;
		}

		// Sampling the clip at time 0 sets the object to its first frame before it becomes
		// visible.
		ani.clip.SampleAnimation(ani.gameObject, 0);
		ani.gameObject.SetActive(true);

		StartCoroutine(Fade(ani, true, fadeTime));
	}
	
	IEnumerator Fade(Animation ani, bool fadeIn, float fadeTime)
	{
		if (ani != null)
		{
		    if (fadeTime > 0)
		    {
		        // For a timed fade, the object is first set to the opposite state at once, so a
		        // fade in starts from fully hidden.
		        cscr_Util.Fade(ani.gameObject, !fadeIn, 0, true);
		    }
		    cscr_Util.Fade(ani.gameObject, fadeIn, fadeTime, true);
		    if (fadeTime > 0)
		    {
		        // Only timed fades raise the flag; a zero time fade counts as finished at once.
		        fadingAnimations[ani] = true;
		        yield return new WaitForSeconds(fadeTime);
		        fadingAnimations[ani] = false;
		    }
		}
	}
	
	public void UnLoadAnimation(int index, float fadeTime)
	{
		if (animations.Length <= index)
			return;

		Animation ani = animations[index];
		
		if (!ani.gameObject.activeInHierarchy)
		{
			return;
		}

		StartCoroutine(Unload(ani, fadeTime));
	}
	
	public void PlayAnimation(int index, bool unloadImmediatly, Transform parent = null)
	{
		if (animations.Length <= index)
			return;

		Animation ani = animations[index];
		
		if (ani == null)
		{
			return;
		}

        if (parent != null)
        {
            ani.transform.position = parent.position;
        }

		// A second call while playing is ignored, so only one HideAfterPlay runs per animation.
		if (isPlaying(index))
		{
			return;
		}

		ani.wrapMode = WrapMode.Once;
		ani[ani.clip.name].wrapMode = WrapMode.Once;
		ani.Play(ani.clip.name);

		playingAnimations[ani] = true;	
		
		StartCoroutine(HideAfterPlay(index, unloadImmediatly));
	}
	
	IEnumerator HideAfterPlay(int index, bool unloadImmediatly)
	{
		Animation ani = animations[index];
		
		yield return new WaitForSeconds(ani.clip.length);
		playingAnimations[ani] = false;
		
		if (unloadImmediatly)
		{
			UnLoadAnimation(index, 0);
		}
	}
	
	IEnumerator Unload( Animation ani, float fadeTime)
	{
		yield return StartCoroutine(Fade(ani, false, fadeTime));
		// The object is deactivated only after the fade out has finished.
		ani.gameObject.SetActive(false);
	}
}
