/*
 * Plays a splash image or movie with its sound, fading in, holding and fading out before loading
 * the next scene. Awake prepares options, audio and the cursor, then starts the Splash coroutine.
 * That coroutine moves the shared alpha through the three phases, timed in real time from
 * startTime. OnGUI reads alpha on each repaint to tint the picture and set the sound volume.
 */
using UnityEngine;

public class cscr_SplashScreen : MonoBehaviour
{
	//Images
	public Texture2D image;
	public MovieTexture movie;

	//sounds
	public AudioClip sound;
	public float sndVolume = 0.5f;

	//Other settings
	public bool skipInEditor = false;
	public float alpha = 0.0f;
	public float startTime = 0.0f;
	public float maximumTimeBetweenFades = 3.0f;
	public float minimumTimeBetweenFades = 1.0f;
	public float FadeInTime = 3.0f;
	public float FadeOutTime = 2.0f;
	public string sceneToLoad = string.Empty;

	private void Awake()
	{
        cscr_Options.Init();

        Time.timeScale = 1.0f;
		alpha = 0.0f;
		
		if(movie)
			movie.Stop();

		cscr_Options.Init();

		sndVolume = cscr_Options.bool_mute ? 0.0f : cscr_Options.flt_volume_background;

		if(!GetComponent<AudioSource>())gameObject.AddComponent<AudioSource>();
		GameObject.DontDestroyOnLoad(GameObject.FindWithTag("ThemeSound"));

		Cursor.visible = false;

		this.StopAllCoroutines();
		StartCoroutine(Splash());
	}

	public float GetTime()
	{
		return Time.realtimeSinceStartup - startTime;
	}

	private System.Collections.IEnumerator Splash()
	{
		//Wait until the movie is ready
		while(movie && !movie.isReadyToPlay)
		{
			yield return null;
		}
		// The clock starts only once the movie is ready, so waiting for it does not shorten the
		// fade.
		startTime = Time.realtimeSinceStartup;

		GetComponent<AudioSource>().clip = sound;
		GetComponent<AudioSource>().volume = 0.0f;
		GetComponent<AudioSource>().Play();

		if(!image && movie)
		{
			movie.Play();
			int movieDuration = 17;
			// With the default fade times the hold becomes max(17 - 3 - 2, 1) = 12 seconds.
			maximumTimeBetweenFades = Mathf.Max(movieDuration - FadeInTime - FadeOutTime, minimumTimeBetweenFades);
		}

		while(GetTime()/FadeInTime < 1.0f)
		{
			alpha = Mathf.Clamp01(GetTime()/FadeInTime);
			// A key held after minimumTimeBetweenFades zeroes the hold, so the hold loop then ends
			// as soon as FadeInTime has passed.
			if((Input.anyKey) && GetTime() > minimumTimeBetweenFades)
			{
				maximumTimeBetweenFades = 0;
				break;
			}
			yield return null;
		}

		while(FadeInTime + maximumTimeBetweenFades > GetTime())
		{
			if(alpha < 1.0f)
			{
				alpha += Time.deltaTime/FadeInTime;

			}
			else
			{
				alpha = 1.0f;
			}
			if((Input.anyKey) && GetTime() > minimumTimeBetweenFades)
			{
				maximumTimeBetweenFades = 0;
				break;
			}
			yield return null;
		}

		// Alpha drops by deltaTime/FadeOutTime each frame, for example from 1 to 0 over 2 seconds
		// with the default; it can pass below zero, hence the reset after the loop.
		while(alpha > 0)
		{
			alpha -= Time.deltaTime/FadeOutTime;
			yield return null;
		}

		alpha = 0.0f;

		Cursor.visible = true;
		Application.LoadLevel(sceneToLoad);

	}

	/// <summary>
	/// POWER OF TWO EASING FUNCTION
	/// [0, 1] -> [0, 1]
	/// f(x) = x^2
	/// </summary>
	/// <param name="f">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float pow2(float f)
	{
		return f*f;
	}
	/// <summary>
	/// POWER OF TWO INVERTED EASING FUNCTION
	/// [0, 1] -> [0, 1]
	/// f(x) = 1-(1-x)^2
	/// </summary>
	/// <param name="f">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Single"/>
	/// </returns>
	private float pow2i(float f)
	{
		return 1.0f-pow2(1.0f-f);
	}

	void OnGUI()
	{
		if(Event.current.type != EventType.Repaint)
			return;

		GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
		// The eased curve makes the sound lead the picture: alpha 0.5 gives 1 - 0.5² = 0.75 of
		// sndVolume.
		GetComponent<AudioSource>().volume = pow2i(alpha)*sndVolume;

		if(image)
		{
			GUI.DrawTexture(
				        new Rect(0.0f, 0.0f, 
				                 Screen.width, Screen.height),
				        image, ScaleMode.ScaleAndCrop);
		}
		else if(movie)
		{
			if(!movie.isPlaying && GetTime() > 2.0f)
			{
				movie.Play();
				GetComponent<AudioSource>().Play();
			}
			GUI.DrawTexture(
				new Rect(0.0f, 0.0f, 
				         Screen.width, Screen.height),
				movie, ScaleMode.StretchToFill, false, 0.0f);
		}
	}
}
