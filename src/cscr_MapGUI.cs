using System.Globalization;
using UnityEngine;
using System.Collections;

/// <summary>
/// Level map. Buttons up to the saved last level are unlocked and the last played level starts
/// preselected.
/// </summary>
public class cscr_MapGUI : MonoBehaviour {
	/// <summary>
	/// The name of the mainMenu scene
	/// </summary>
	public const string str_mainMenuScene = "Main Menu";
	/// <summary>
	/// The prefix where all missions starts with
	/// </summary>
	public const string str_levelPrefix = "Level_";

	public Texture2D[] t2d_highlightImage;
	public Color clr_lockedColor = new Color(0.5f, 0.5f, 0.5f);
	
	public XButton[] xbutton_buttons;
	private Texture2D[] t2d_normalImage;
	private int int_selectedlevel = -1;
	private bool bool_isEnteringMission = false;
	private bool bool_buttonClicked = false;
	
	[ContextMenu("Start")]
	void Start() {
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

		// Normal backgrounds are stored so a highlight can be undone; index matches
		// xbutton_buttons.
		t2d_normalImage = new Texture2D[xbutton_buttons.Length];
		for(int i = 0; i < xbutton_buttons.Length; i++) {
			t2d_normalImage[i] = xbutton_buttons[i].style.normal.background;
		}
		
		// Balancing stuff disables levels if wanted
		int maxLevelReachableAlreadySoFar = cscr_SaveManager.GetLastLevel();
		int lastLevel = cscr_SaveManager.GetLastPlayed();
		for(int i = 0; i < xbutton_buttons.Length; i++) {
			// Indexes are zero-based, so last level 2 unlocks buttons 0..2.
			if(i <= maxLevelReachableAlreadySoFar){
				xbutton_buttons[i].enabled = true;
				if(i == lastLevel) {
					// Button names are one-based: index 2 selects "3".
					ButtonLevel((lastLevel +1).ToString(CultureInfo.InvariantCulture));
				}
			} else {
				xbutton_buttons[i].enabled = false;
			}
		}
	}
	
	public void ButtonMainMenu() {
		StartCoroutine(DoBackToMainMenu());
	}

	private IEnumerator DoBackToMainMenu() {
		if(bool_buttonClicked) yield break;
		yield return StartCoroutine(PlayButtonSound());
		cscr_LoadingBar.LoadScene(str_mainMenuScene);
	}
	
	public void ButtonLevel(string levelNumber) {		
		// If in transition: Return!
		if(bool_buttonClicked || bool_isEnteringMission) {
			return;
		}
		
		// levelNumber is one-based; "0" or a value above the button count indexes out
		// of range.
		int level = System.Convert.ToInt32(levelNumber);
		for(int i = 0; i < xbutton_buttons.Length; i++) {
			xbutton_buttons[i].style.normal.background = t2d_normalImage[i];
		}
		// Only the chosen button is highlighted; the others were reset by the loop above.
		xbutton_buttons[level - 1].style.normal.background = t2d_highlightImage[level - 1];
		int_selectedlevel = level;
	}
	
	[ContextMenu("NewGame")]
	public void NewGame() {
		cscr_SaveManager.NewGame();
		// The old highlight is undone first, as Start takes the current backgrounds as normal.
		if(int_selectedlevel > 0)
			xbutton_buttons[int_selectedlevel - 1].style.normal.background = t2d_normalImage[int_selectedlevel - 1];
		// Running Start again rebuilds the unlock state from the fresh save; it runs before the
		// click sound, whose flag would make it keep the old selection.
		Start();
		StartCoroutine(PlayButtonSound());
	}
	
	public void EnterMission() {
		StartCoroutine(DoEnterMission());
	}
	
	private IEnumerator DoEnterMission()	{
		if(bool_isEnteringMission) yield break;
		if(bool_buttonClicked) yield break;
		
		// Set before the sound coroutine so a second click during the wait is ignored; it is only
		// cleared when nothing loads, since otherwise the scene is replaced.
		bool_isEnteringMission = true;
		yield return StartCoroutine(PlayButtonSound());
		// With no selection (-1) nothing loads and the map takes a level choice again.
		if(int_selectedlevel >= 0)
			cscr_LoadingBar.LoadScene(str_levelPrefix + int_selectedlevel.ToString());
		else
			bool_isEnteringMission = false;
	}
	
	private IEnumerator PlayButtonSound() {
		// If no ac defined or no sound system: Stop here!
		if(cscr_OptionsStatic.ac_button_menu == null || !cscr_AudioManager.Instance) yield break;

		bool_buttonClicked = true;
		cscr_AudioManager.Instance.Play(cscr_OptionsStatic.ac_button_menu, Camera.main.transform, false, cscr_OptionsStatic.flt_buttonClickVolume);
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - startTime < cscr_OptionsStatic.ac_button_menu.length) {
			yield return null;
		}
		bool_buttonClicked = false;
	}
}
