/*
 * Runs the main menu scene. Start makes sure a theme-sound object exists and is playing, picks the
 * main theme, initializes the save manager and shows the cursor. Update counts down an idle timer
 * while sound is not muted, resets it whenever the mouse moves, and loads the splash screen once
 * it runs out. NewGame, Options, HelpCredits and Exit start the click sound, hide the end screen's
 * sub-screens, close the viewers they do not open, and then open their own window. Continue
 * instead waits for the click to finish before it loads the map scene.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Main menu. After afkTimer seconds without mouse movement (sound on) it switches to the splash screen.
/// </summary>
public class cscr_MainMenu : MonoBehaviour {
	public cscr_HelpViewer helpViewer;
	public cscr_OptionsScreen optionViewer;
	
	public string str_firstScene = "Level_1";
	public string str_mapScene = "Map";
	/// <summary>
	/// afkTimer is the idle length in seconds; afkDynamicTimer is the live countdown that Update
	/// resets to it.
	/// </summary>
	public float afkTimer;
	public float afkDynamicTimer;
	private float mouseXOld = 0f;
	private float mouseYOld = 0f;
	public bool playerAFK = false;
	private bool bool_buttonClicked = false;
	
	// Use this for initialization
	void Start () {
		afkDynamicTimer = afkTimer;
		// The tagged theme object outlives scene loads, so a later visit reuses it rather than
		// creating a second one; only a newly created one is marked DontDestroyOnLoad.
		GameObject sound = GameObject.FindWithTag("ThemeSound");
		if(sound) {
			if(!sound.GetComponent<AudioSource>().isPlaying)
				sound.GetComponent<AudioSource>().Play();
		} else {
			sound = Instantiate(Resources.Load("Misc/Theme Sound")) as GameObject;
			sound.GetComponent<AudioSource>().Play();
			DontDestroyOnLoad(sound);
		}
		cscr_AudioManager.ThemeSound(cscr_AudioManager.ThemeSounds.MAIN);
		
		// Initialize save manager so its ready to go if needed
		cscr_SaveManager.Init();

		Cursor.visible = true;
	}

	// Update is called once per frame
	void Update () {
		// Idle detection runs only while sound is on; when muted, the countdown is frozen.
		if(!cscr_Options.bool_mute) {
			// Any change resets the countdown, and a still frame subtracts its deltaTime; with
			// afkTimer 30, the splash screen loads after 30 seconds without mouse movement.
			if(Input.mousePosition.x != mouseXOld || Input.mousePosition.y != mouseYOld) {
				playerAFK = false;
				afkDynamicTimer = afkTimer;
			}
			else
				playerAFK = true;
			
			if(playerAFK)
				afkDynamicTimer -= Time.deltaTime;
			if(afkDynamicTimer <= 0f) {
				LoadSplashScreen();
			}
			
			mouseXOld = Input.mousePosition.x;
			mouseYOld = Input.mousePosition.y;
		}
	}
	
	private void LoadSplashScreen() {
		cscr_AudioManager.StopThemeSound();
		
		Application.LoadLevel("Splashscreen");
	}
	
	public void NewGame() {
		StartCoroutine(PlayButtonSound());
		
		cscr_EndScreen endScreen = ((cscr_EndScreen)FindObjectOfType(typeof(cscr_EndScreen)));
		endScreen.HideAllSubScreens();
		helpViewer.Disable();
		optionViewer.Close();
		endScreen.EnableWindow(ScreenState.NewGame);
	}
	
	public void Continue() {
		StartCoroutine(DoContinue());
	}

	private IEnumerator DoContinue() {
		// bool_buttonClicked is true while any click sound is playing, so a Continue that arrives
		// during it is dropped.
		if(bool_buttonClicked) yield break;
		yield return StartCoroutine(PlayButtonSound());
		cscr_LoadingBar.LoadScene(str_mapScene);
	}
	
	public void Options() {
		StartCoroutine(PlayButtonSound());
		
		cscr_EndScreen endScreen = ((cscr_EndScreen)FindObjectOfType(typeof(cscr_EndScreen)));
		endScreen.HideAllSubScreens();
		helpViewer.Disable();
		optionViewer.ActivateOptions();
	}
	
	public void HelpCredits() {
		StartCoroutine(PlayButtonSound());
		
		cscr_EndScreen endScreen = ((cscr_EndScreen)FindObjectOfType(typeof(cscr_EndScreen)));
		endScreen.HideAllSubScreens();
		optionViewer.Close();
		helpViewer.Open();
	}
	
	public void Exit() {
		StartCoroutine(PlayButtonSound());
		
		cscr_EndScreen endScreen = ((cscr_EndScreen)FindObjectOfType(typeof(cscr_EndScreen)));
		endScreen.HideAllSubScreens();
		helpViewer.Disable();
		optionViewer.Close();
		endScreen.EnableWindow(ScreenState.ExitGame);
	}
	
	/// <summary>
	/// Holds bool_buttonClicked for the clip's length, timed with realtimeSinceStartup, which does
	/// not depend on Time.timeScale; with no clip it ends at once and leaves the flag false.
	/// </summary>
	private IEnumerator PlayButtonSound() {
		if(cscr_OptionsStatic.ac_button_menu == null) yield break;

		bool_buttonClicked = true;
		cscr_AudioManager.Instance.Play(cscr_OptionsStatic.ac_button_menu, Camera.main.transform, false, cscr_OptionsStatic.flt_buttonClickVolume);
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < cscr_OptionsStatic.ac_button_menu.length) {
			yield return null;
		}
		bool_buttonClicked = false;
	}
	
	private void CloseAllWindows() {
	}
}
