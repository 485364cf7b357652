using UnityEngine;

/// <summary>
/// Pause menu shown during a mission. Escape is latched in Update and acted on in DrawGUI, so the
/// toggle runs once per key press inside the GUI pass.
/// </summary>
public sealed class cscr_IngameMenu : MonoBehaviour {
	/// <summary>
	/// Instance of this gameobject
	/// </summary>
	private static cscr_IngameMenu instance;
	/// <summary>
	/// Instance of this gameobject
	/// </summary>
	public static cscr_IngameMenu Instance { get { return instance; } }

	/// <summary>
	/// Name of the main menu scene
	/// </summary>
	public string str_mainmenuScene = "Main Menu";
	/// <summary>
	/// Name of the map scene
	/// </summary>
	public string str_mapScene = "Map";
	
	public XBox xbox_background;
	public cscr_OptionsScreen ing_optionscreen;
	private bool paused = false;

	private AudioClip ac_button_ingame;
	private bool bool_isSubMenu = false;

	private bool escPressed = false;
	private bool firstStarted = false;

	private void Start() {
		ac_button_ingame = Resources.Load("Sounds/Button ingame") as AudioClip;

		gameObject.SetActive(true);
		transform.GetChild(0).gameObject.SetActive(true);
		instance = this;
		cscr_GUIManager.Instance.AddGUIEvent(DrawGUI, 0f, 0);
		Enable();
		// Enable then Toggle leaves the menu built and registered but hidden; paused stays true
		// until the first DrawGUI call toggles it off.
		Toggle(); // Disable stuff again
		firstStarted = true;
	}

	private void OnDestroy() {
		if(cscr_GUIManager.Instance) cscr_GUIManager.Instance.RemoveGUIEvent(DrawGUI);
	}

	private void Update() {
		if(!escPressed) {
			if(Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Pause")) {
				escPressed = true;
			}
		}
	}

	private void OnApplicationFocus(bool focusStatus) {
		// Losing focus opens the pause menu so the mission does not keep running in the
		// background.
		if(!focusStatus) // Application will loose focus
			Enable();
	}

	void DrawGUI() {
		// First GUI pass after Start: finishes the hide begun in Start and turns the menu panel
		// off.
		if(firstStarted) {
			Toggle();
			firstStarted = false;
			transform.GetChild(0).gameObject.SetActive(false);
		}

		// If sub menu is active: Don't do anything! (eg. options menu)
		if(bool_isSubMenu) {
			return;
		}

		// If this objects is not active: Don't do anything!
		if(!this || !this.enabled || !gameObject.activeInHierarchy) return;

		// If esc is pressed: Toggle screen!
		if(escPressed) {

			MissionState missionState = cscr_Mission.CurrentMission.MissionState;
			// If in menu or the game is over!: ESC doesn't perform action
			if(missionState == MissionState.BRIEFING_OR_ARMORY || missionState == MissionState.DEFEATED || missionState == MissionState.VICTORIOUS) {
				escPressed = false;
				return;
			}

			if(!paused) {
				Enable();
			} else {
				Toggle();
			}
			escPressed = false;
		}
	}

	void Toggle() {
		// If sub menu is active: Don't do anything! (eg. options menu)
		if(bool_isSubMenu) {
			return;
		}
		// Toggle ingame menu display
		if(paused) {
			if(cscr_StartLevel.instance) {
				cscr_StartLevel.instance.Activate();
			}
			Disable();
		} else {
			// Only opens when nothing else has paused the game and a level start object exists.
			if(!cscr_Flags.Paused && cscr_StartLevel.instance) { 
				Enable();
			}
		}
	}

	/// <summary>
	/// Returns false without changing anything when a mission exists but is not in a playable
	/// state. Always clears the sub menu flag, so options returning here hands input back to this
	/// menu.
	/// </summary>
	public bool Enable() {
		if(cscr_Mission.CurrentMission) {
			MissionState missionState = cscr_Mission.CurrentMission.MissionState;
			if(missionState != MissionState.PLAYING && missionState != MissionState.TUTORIAL && missionState != MissionState.BEFORE_FIRST_WAVE) {
				return false;
			}
		}

		transform.GetChild(0).gameObject.SetActive(true);
		xbox_background.enabled = true;
		paused = true;
		cscr_Util.Pause();
		cscr_Util.CameraBlur(paused);
		bool_isSubMenu = false;
		((cscr_CameraContainer)FindObjectOfType(typeof(cscr_CameraContainer))).AllowAllInput = false;
		return true;
	}

	void Disable() {
		// If sub menu is active: Don't do anything! (eg. options menu)
		if(bool_isSubMenu) {
			return;
		}
		transform.GetChild(0).gameObject.SetActive(false);
		xbox_background.enabled = false;
		paused = false;
		cscr_Util.Resume();
		cscr_Util.CameraBlur(paused);
		bool_isSubMenu = false;
		((cscr_CameraContainer)FindObjectOfType(typeof(cscr_CameraContainer))).AllowAllInput = true;
	}

	public void ButtonClose() {
		// Audio
		PlayButtonSound();

		Toggle();
	}

	public void ButtonRestart() {
		// Audio
		PlayButtonSound();

		// Disable resumes the game, so Pause is called again right after to keep time stopped
		// under the end screen.
		Disable();
		cscr_Util.Pause();
		cscr_EndScreen endScreen = ((cscr_EndScreen)FindObjectOfType(typeof(cscr_EndScreen)));
		endScreen.EnableWindow(ScreenState.RestartMission);
		bool_isSubMenu = true;
	}

	public void ButtonExit() {
		// Audio
		PlayButtonSound();

		Disable();
		cscr_Util.Pause();
		cscr_EndScreen endScreen = ((cscr_EndScreen)FindObjectOfType(typeof(cscr_EndScreen)));
		endScreen.EnableWindow(ScreenState.ExitMenuMap);
		bool_isSubMenu = true;
	}

	public void ButtonMainMenu() {
		// Audio
		PlayButtonSound();

		Disable();
		cscr_Util.Pause();
		cscr_EndScreen endScreen = ((cscr_EndScreen)FindObjectOfType(typeof(cscr_EndScreen)));
		endScreen.EnableWindow(ScreenState.ExitMenuMain);
		bool_isSubMenu = true;
	}

	public void ButtonOptions() {
		// Audio
		PlayButtonSound();

		// Disable must run before the sub menu flag is set, or it would return early and leave the
		// menu visible.
		Disable();
		ing_optionscreen.ActivateOptions();
		bool_isSubMenu = true;
	}

	private void PlayButtonSound() {
		// Checking for null since sound variables are set in the start method and the 
		// ingame menu is instantiated in the same start method
		if(ac_button_ingame != null) {
			cscr_AudioManager.Instance.Play(ac_button_ingame, Camera.main.transform, false, cscr_OptionsStatic.flt_buttonClickVolume);
		}
	}
}
