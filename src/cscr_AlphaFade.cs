using System.Collections;
using UnityEngine;

/// <summary>
/// Fades this object's renderer by swapping in a transparent shader and driving its "_Opacity"
/// float; one fade runs at a time, later calls queue behind it.
/// </summary>
public class cscr_AlphaFade : MonoBehaviour
{
	/// <summary>
	/// Static so the shader lookup by name happens once and is shared by every instance.
	/// </summary>
	private static Shader shdr_TransparentShader;
	private Shader shdr_oldShader;

	private bool bool_fadeBusy;

	private Renderer currentRenderer;

	void Awake()
	{
		//Find the right shader to use.
		if (!shdr_TransparentShader)
		{
			shdr_TransparentShader = Shader.Find("Transparent/VertexLit with Z Seperate Opacity");
		}

		if (!shdr_TransparentShader)
		{
			Debug.Log("Hey! Shader gone!");
		}
		currentRenderer = GetComponent<Renderer>();
		if (!currentRenderer)
		{
			Debug.LogWarning(gameObject.name + " has no renderer. Destroying " + GetType().Name + "...");
			// Without a renderer every fade would throw, so the component removes itself instead.
			Destroy(this);
			return;
		}
		// Remembered so a fade-in can restore the opaque shader afterwards.
		shdr_oldShader = GetComponent<Renderer>().material.shader;
	}

	public void StartFade(bool fadeIn, float duration, bool killAfterFade)
	{
		// Coroutines cannot start on an inactive object, so the request is dropped rather than
		// queued.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		IEnumerator fadeRoutine;
		if (fadeIn)
		{
			fadeRoutine = FadeIn(duration, killAfterFade);
		}
		else
		{
			fadeRoutine = FadeOut(duration, killAfterFade);
		}
		StartCoroutine(fadeRoutine);
	}

	public IEnumerator FadeIn(float duration, bool killAfterFade)
	{
		//Wait for other fades to end.
		while (bool_fadeBusy)
		{
			yield return null;
		}
		//Let everyone know this fade is busy.
		bool_fadeBusy = true;
		//Set renderer to enabled.
		currentRenderer.enabled = true;
		//Set material to transparent shader.
		currentRenderer.material.shader = shdr_TransparentShader;
		// If fade has duration...
		if (duration > 0f)
		{
			// Store start time.
			float startTime = Time.time;
			// Store start opacity.
			float startOpacity = currentRenderer.material.GetFloat("_Opacity");
			//Go through loop until all fade time is used up.
			do
			{
				if (cscr_Flags.Paused)
				{
					// Shifting the start time forward freezes progress while paused, so the fade
					// resumes where it stopped.
					startTime += Time.deltaTime;
					yield return null;
				}
				else
				{
					// Progress runs from 0 to 1 over duration, e.g. 0.5 s into a 2 s fade from 0
					// gives opacity 0.25.
					SetOpacity(currentRenderer, Mathf.Lerp(startOpacity, 1, (Time.time - startTime) / duration));
					yield return null;
				}

			} while (Time.time - startTime <= duration);
		}
		//Set to final opacity and reset shader.
		SetOpacity(currentRenderer, 1f);
		// Restored only if one was captured; otherwise the transparent shader stays on.
		if (shdr_oldShader)
		{
			currentRenderer.material.shader = shdr_oldShader;
		}
		//Let everyone know this fade is no longer busy.
		bool_fadeBusy = false;
		//Destroy if class is set to do so after fading.
		if (killAfterFade)
		{
			Destroy(gameObject);
		}
	}

	public IEnumerator FadeOut(float duration, bool killAfterFade)
	{
		//Wait for other fades to end.
		while (bool_fadeBusy)
		{
			yield return null;
		}
		//Let everyone know this fade is busy.
		bool_fadeBusy = true;
		//Store current shader.
		shdr_oldShader = currentRenderer.material.shader;
		//Set to transparent shader.
		currentRenderer.material.shader = shdr_TransparentShader;
		//If fade has length...
		if (duration > 0f)
		{
			// Store start time.
			float startTime = Time.time;
			// Store start opacity.
			float startOpacity = currentRenderer.material.GetFloat("_Opacity");
			//Go through loop until all fade time is used up.
			do
			{
				if (cscr_Flags.Paused)
				{
					startTime += Time.deltaTime;
					yield return null;
				}
				else
				{
					SetOpacity(currentRenderer, Mathf.Lerp(startOpacity, 0, (Time.time - startTime) / duration));
					yield return null;
				}

			} while (Time.time - startTime <= duration);
		}
		//Set to final opacity and hide renderer.
		SetOpacity(currentRenderer, 0);
		// Hidden fully so a zero-opacity object costs no draw and cannot be seen through shader
		// quirks.
		currentRenderer.enabled = false;
		//Let everyone know this fade is no longer busy.
		bool_fadeBusy = false;
		//Destroy if class is set to do so after fading.
		if (killAfterFade)
		{
			Destroy(gameObject);
		}
	}

	//Sets the transparent shaders opacity to value.
	private static void SetOpacity(Renderer ren, float opacity)
	{
		ren.material.SetFloat("_Opacity", opacity);
	}
}
