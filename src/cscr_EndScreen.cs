/*
 * Shows the end-of-mission and confirmation dialogs and acts on their buttons. Start hides every
 * box, and EnableWindow blurs the camera and shows the one box for the given state, playing a win
 * or lose clip at most once. Each button handler first waits for PlayButtonSound, then saves data,
 * loads a scene or quits. While a click sound plays, bool_buttonClicked is set, and EnableWindow
 * and every handler return early, so clicks during the sound are ignored; with no click clip
 * configured the flag is never set.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Text;

public sealed class cscr_EndScreen : MonoBehaviour
{
    public XBox xbox_winningscreen;
    public XBox xbox_losingscreen;

    public XLabel xlbl_loseReason;

    public XBox xbox_restartmission;

    public XBox xbox_exitmenuscreenmap;
    public XBox xbox_exitmenuscreenmainmenu;

    public XBox xbox_newgamescreen;
    public XBox xbox_newordersscreen;

    public XBox xbox_exitgame;

    public AudioClip ac_winSound;
    public AudioClip ac_loseSound;

    public float winSoundVolume = 1.0f;
    public float loseSoundVolume = 1.0f;

    /// <summary>
    /// Set by the first result sound and also by any button sound, so once a button has played, a
    /// later EnableWindow plays no result clip.
    /// </summary>
    private bool bool_playedSound;
    /// <summary>
    /// True only while a button clip is playing; PlayButtonSound clears it when the clip length has
    /// elapsed.
    /// </summary>
    private bool bool_buttonClicked;

    private void Start()
    {
        xbox_winningscreen.gameObject.SetActive(false);
        xbox_exitgame.gameObject.SetActive(false);
        xbox_losingscreen.gameObject.SetActive(false);
        xbox_restartmission.gameObject.SetActive(false);
        xbox_exitmenuscreenmap.gameObject.SetActive(false);
        xbox_exitmenuscreenmainmenu.gameObject.SetActive(false);
        xbox_newgamescreen.gameObject.SetActive(false);
        xbox_newordersscreen.gameObject.SetActive(false);
    }

    public void EnableWindow(ScreenState state)
    {
        // A window request arriving during a click sound is dropped.
        if(bool_buttonClicked) { return; }
        // The blur is only turned on here.
        cscr_Util.CameraBlur(true);

        switch(state)
        {
            case ScreenState.Won:
                xbox_winningscreen.gameObject.SetActive(true);
                if(ac_winSound && !bool_playedSound)
                {
                    bool_playedSound = true;
                    cscr_AudioManager.Instance.Play(ac_winSound, Camera.main.transform, false, winSoundVolume, true);
                }
                break;
            case ScreenState.Lost:
                xbox_losingscreen.gameObject.SetActive(true);
                if(ac_loseSound && !bool_playedSound)
                {
                    bool_playedSound = true;
                    cscr_AudioManager.Instance.Play(ac_loseSound, Camera.main.transform, false, loseSoundVolume, true);
                }
                break;
            case ScreenState.ExitMenuMain:
                xbox_exitmenuscreenmainmenu.gameObject.SetActive(true);
                break;
            case ScreenState.RestartMission:
                xbox_restartmission.gameObject.SetActive(true);
                break;
            case ScreenState.ExitMenuMap:
                xbox_exitmenuscreenmap.gameObject.SetActive(true);
                break;
            case ScreenState.NewGame:
                xbox_newgamescreen.gameObject.SetActive(true);
                break;
            // The new-orders screen reuses the lose clip and its volume.
            case ScreenState.NewOrders:
                xbox_newordersscreen.gameObject.SetActive(true);
                if(ac_loseSound && !bool_playedSound)
                {
                    bool_playedSound = true;
                    cscr_AudioManager.Instance.Play(ac_loseSound, Camera.main.transform, false, loseSoundVolume, true);
                }
                break;
            case ScreenState.ExitGame:
                xbox_exitgame.gameObject.SetActive(true);
                break;
        }
    }

    private void ButtonClickStartNewGame()
    {
        StartCoroutine(DoNewGame());
    }

    private IEnumerator DoNewGame()
    {
        if (bool_buttonClicked) { yield break; }
        // The action waits for the full length of the click clip.
        yield return StartCoroutine(PlayButtonSound());
        
        cscr_SaveManager.NewGame();

        cscr_LoadingBar.LoadScene("Map");
    }

    /// <summary>
    /// "Yes" restarts the mission, the same path as ButtonClickRestartMission.
    /// </summary>
    private void ButtonClickYes()
    {
        StartCoroutine(DoRestartMission());
    }

    private void ButtonClickNo()
    {
        StartCoroutine(DoBackToMap());
    }

    private IEnumerator DoBackToMap()
    {
        if (bool_buttonClicked) { yield break; }
        yield return StartCoroutine(PlayButtonSound());

        Application.LoadLevel("Map");
    }

    private void ButtonClickRestartMission()
    {
        StartCoroutine(DoRestartMission()); 
    }

    private IEnumerator DoRestartMission()
    {
        if (bool_buttonClicked) { yield break; }
        yield return StartCoroutine(PlayButtonSound());

        cscr_Armory armory = cscr_Armory.Instance;
        // With no pre-chosen units, the current loadout is saved: for each armory slot, the number
        // of chosen units with the same name. For example, slots [A, B, null] with chosen [A, A,
        // B] give "2,1,0"; null slots stay 0.
        if(armory.arr_preChosenUnits.Length == 0)
        {
            cscr_PlayerUnit[] chosenUnits = armory.ChosenUnits;
            int[] amounts = new int[armory.arr_playerUnits.Length];

            for (int i = 0; i < amounts.Length; i++)
            {
                cscr_PlayerUnit playerUnit = armory.arr_playerUnits[i];

                if (playerUnit)
                {
                    amounts[i] = chosenUnits.Count((unit) => unit.str_unitName == playerUnit.str_unitName);
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (int amount in amounts)
            {
                sb.Append(amount).Append(',');
            }
            // Removes the trailing comma; the string stays empty when there are no slots.
            if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);

            // The level and the count list are stored under fixed PlayerPrefs keys.
            PlayerPrefs.SetInt("ASDFGHJKL", armory.CurrentLevel);
            PlayerPrefs.SetString("QWERTYUIOP", sb.ToString());
        }
        HideAllSubScreens();

        // The scene number is one above CurrentLevel, so CurrentLevel 0 loads "Level_1".
        cscr_LoadingBar.LoadScene("Level_" + (armory.CurrentLevel + 1));
    }

    private void ButtonClickMainMenu()
    {
        StartCoroutine(DoBackToMainMenu());
    }

    private IEnumerator DoBackToMainMenu()
    {
        if (bool_buttonClicked) { yield break; }
        yield return StartCoroutine(PlayButtonSound());

        Application.LoadLevel("Main Menu");
    }

    private void ButtonClickNextMission()
    {
        StartCoroutine(DoNextMission());        
    }

    private IEnumerator DoNextMission()
    {
        if (bool_buttonClicked) { yield break; }
        yield return StartCoroutine(PlayButtonSound());

        int level = cscr_Armory.Instance.CurrentLevel;
        // Finishing the level equal to int_maxLevel leads to the end briefing instead of the map.
        if(level == cscr_SaveManager.int_maxLevel)
        {
            Application.LoadLevel("EndBriefing");
        }
        else
        {
            Application.LoadLevel("Map");
        }
    }

    private void ButtonClickExitGame()
    {
        // Quits at once, without a click sound.
        if(bool_buttonClicked) { return; }
        Application.Quit();
    }

    private void ButtonClickDisappearWindow()
    {
        if (bool_buttonClicked) { return; }
        // This path does not wait for the sound. The coroutine runs up to its first yield here, so
        // bool_buttonClicked is already set before the window hides.
        StartCoroutine(PlayButtonSound());

        HideAllSubScreens();

        // The in-game menu is re-enabled only if one exists in the scene.
        cscr_IngameMenu menu = FindObjectOfType(typeof(cscr_IngameMenu)) as cscr_IngameMenu;
        if (!menu)
        {
            return;
        }

        menu.Enable();
    }

    /// <summary>
    /// Hides all eight boxes, matching Start.
    /// </summary>
    public void HideAllSubScreens()
    {
        xbox_winningscreen.gameObject.SetActive(false);
        xbox_losingscreen.gameObject.SetActive(false);
        xbox_restartmission.gameObject.SetActive(false);
        xbox_exitmenuscreenmap.gameObject.SetActive(false);
        xbox_exitmenuscreenmainmenu.gameObject.SetActive(false);
        xbox_newgamescreen.gameObject.SetActive(false);
        xbox_newordersscreen.gameObject.SetActive(false);
        xbox_exitgame.gameObject.SetActive(false);
    }

    private IEnumerator PlayButtonSound()
    {
        AudioClip clip = null;
        // With no in-game interface instance, the menu click clip is used; otherwise the in-game
        // one. If the chosen clip is unset, nothing plays and no flag is set.
        if (cscr_IngameInterface.Instance == null)
        {
            if (cscr_OptionsStatic.ac_button_menu != null)
            {
                clip = cscr_OptionsStatic.ac_button_menu;
            }
        }
        else
        {
            if (cscr_OptionsStatic.ac_button_ingameEnabled != null)
            {
                clip = cscr_OptionsStatic.ac_button_ingameEnabled;
            }
        }

        if(!clip) { yield break; }

        bool_buttonClicked = true;
        bool_playedSound = true;

        cscr_AudioManager.Instance.Play(clip, Camera.main.transform, false, cscr_OptionsStatic.flt_buttonClickVolume, false, 1f, 450, 0, true);
        // Real time is used so the wait still ends when Time.timeScale is zero, for example while
        // paused.
        float startTime = Time.realtimeSinceStartup;
        
        while(Time.realtimeSinceStartup - startTime < clip.length)
        {
            yield return null;
        }

        bool_buttonClicked = false;
    }
}
