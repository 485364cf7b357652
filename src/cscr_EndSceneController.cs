/*
 * Plays the end theme, fades the screen in from black and waits for Escape or the fadeOutTime
 * timeout. It then fades to black, shows the logo, fades the music out, restores the theme source
 * and loads the main menu.
 */
using UnityEngine;
using System.Linq;

public sealed class cscr_EndSceneController : MonoBehaviour {

	public Texture2D Logo;
	public Texture2D whitebg;

	public float LogoFadeTime = 5.0f;
	public float timeLogoVisible = 3.0f;

	public float fadeInTime = 1;

	private float fadeStart;
	private bool showLogo = false;

	public float fadeOutTime = 30.0f;

	private bool fadedIn;

	private GameObject themeSound;

	private float sceneTimer = 0.0f;
	private float startVolume = 1;
	// Use this for initialization
	void Awake()
	{

	}

	void Start()
	{
		Time.timeScale = 1;
		themeSound = GameObject.FindWithTag("ThemeSound");
		cscr_AudioManager.ThemeSound(cscr_AudioManager.ThemeSounds.END);
		startVolume = themeSound.GetComponent<AudioSource>().volume;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackToMenu();
		}

		sceneTimer = Time.timeSinceLevelLoad;

		if (fadeOutTime <= sceneTimer)
		{
			BackToMenu();
		}
	}
	public void BackToMenu()
	{
		// Later calls are ignored so the logo fade start time is not reset.
		if (showLogo)
		{
			return;
		}
		fadeStart = Time.timeSinceLevelLoad;
		showLogo = true;
	}
	private float GetTime
	{
		get
		{
			// Shifting time back one second holds the screen fully black for the first second
			// before the fade-in starts.
			return Time.timeSinceLevelLoad - 1;
		}
	}

	void OnGUI()
	{
		if (!fadedIn)
		{
			GUI.color = new Color(0, 0, 0, Mathf.Min(1, 1 - (GetTime / fadeInTime)));
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), whitebg, ScaleMode.StretchToFill);

			if (GetTime / fadeInTime >= 1)
				fadedIn = true;
		}


		if (!showLogo)
		{
			return;
		}

		//GUI Logo

		float alpha = Mathf.Min(1, (Time.timeSinceLevelLoad - fadeStart) / LogoFadeTime);
		GUI.color = new Color(0, 0, 0, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), whitebg, ScaleMode.StretchToFill);

		GUI.color = new Color(1, 1, 1, alpha);
		float resIndepWidth = Screen.width;
		float resIndepHeight = Screen.height / 4.5f;

		GUI.DrawTexture(new Rect(0, Screen.height / 2 - (resIndepHeight / 2.0f), resIndepWidth, resIndepHeight), Logo, ScaleMode.ScaleToFit);

		// Music starts dropping two seconds before the logo sequence ends and takes one second.
		// With the defaults 5 and 3 it begins at fadeStart+6 and is silent at fadeStart+7, and the
		// menu loads at fadeStart+8.
		float fadeOutvolume = 1.0f - Mathf.Clamp01((Time.timeSinceLevelLoad - (fadeStart + LogoFadeTime + timeLogoVisible - 2)));

		themeSound.GetComponent<AudioSource>().volume = fadeOutvolume * startVolume;

		if ((Time.timeSinceLevelLoad - fadeStart) >= LogoFadeTime + timeLogoVisible)
		{
			themeSound.GetComponent<AudioSource>().Stop();
			// Before the menu loads, the theme source is given another clip and its volume is
			// reset, because it persists into the next scene.
			themeSound.GetComponent<AudioSource>().clip = Resources.Load("Sounds/ingameoftitle BHdown96kb") as AudioClip;
			themeSound.GetComponent<AudioSource>().volume = startVolume;
			Application.LoadLevel("Main Menu");
		}
	}
}
