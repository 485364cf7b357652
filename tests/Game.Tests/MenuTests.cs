/*
 * Drives the front-end scenes through the host's text commands (key, wait, click by name) and
 * checks what each screen shows, loads or stores. Each test starts from Engine.Reset and usually a
 * new data folder set through GAME_DATA_DIR, with GAME_STEAM_DIR cleared, so saves and PlayerPrefs
 * from one test are not in the next one's folder. A test that wants an earlier save points the
 * variable back at that folder before opening a scene. Open runs the host setup, loads the scene
 * and gives it 0.1 s of frames.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    static string NewDir()
    {
        // A hyphen-free GUID names a new folder under the temp path, so repeated runs never share
        // files.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A fresh save and PlayerPrefs folder, no Steam.</summary>
    static string Fresh()
    {
        string dir = NewDir();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("GAME_STEAM_DIR", null);
        return dir;
    }

    static void Open(string scene)
    {
        Host.Program.Setup();
        Engine.LoadLevel(scene);
        // The 0.1 s of frames lets the scene's start-up run before the test inspects it.
        Host.Program.Frames(0.1f);
    }

    static void Run(params string[] commands)
    {
        // Commands run in order. An unknown command's FormatException reaches the test, as the
        // host test shows.
        foreach (string command in commands) Host.Program.Execute(command);
    }

    static T Find<T>() where T : Object
    {
        // Returns one live object of the type, or null when there is none; several tests assert
        // that null.
        return (T)Object.FindObjectOfType(typeof(T));
    }

    static AudioSource Theme
    {
        // Looked up on every read, so after a scene change it returns whichever object carries the
        // tag then.
        get { return GameObject.FindWithTag("ThemeSound").GetComponent<AudioSource>(); }
    }

    [Fact]
    public void SplashFadesInAndAKeyAfterOneSecondSkipsToTheMainMenu()
    {
        Engine.Reset(); Fresh(); Open("Splashscreen");
        // The first Space comes before one second has passed and does not skip. After that second
        // of fade-in, the alpha lies between 0.3 and 0.5.
        Run("key Space", "wait 1");
        Assert.InRange(Find<cscr_SplashScreen>().alpha, 0.3f, 0.5f);
        Assert.Contains(Engine.Drawn, d => d.Texture == "Logo");
        // A Space after the first second skips, and the next second loads the main menu.
        Run("key Space", "wait 1");
        Assert.Equal("Main Menu", Application.loadedLevelName);
        // The splash scene's theme object was kept.
        Assert.Equal("Theme Sound", GameObject.FindWithTag("ThemeSound").name);
    }

    [Fact]
    public void MainMenuButtonsOpenTheirScreens()
    {
        Engine.Reset(); Fresh(); Open("Main Menu");
        cscr_EndScreen end = Find<cscr_EndScreen>();
        // The options panel is the option viewer's first child. It is fetched before any click so
        // it can be checked once shown.
        GameObject options = Find<cscr_MainMenu>().optionViewer.transform.GetChild(0).gameObject;
        // Each click opens its screen and hides the one before, in the order New Game, Exit,
        // Options, Help.
        Run("click NewGame");
        Assert.True(end.xbox_newgamescreen.gameObject.activeSelf);
        Run("click Exit");
        Assert.False(end.xbox_newgamescreen.gameObject.activeSelf);
        Assert.True(end.xbox_exitgame.gameObject.activeSelf);
        Run("click Options");
        Assert.False(end.xbox_exitgame.gameObject.activeSelf);
        Assert.True(options.activeSelf);
        Run("click HelpCredits");
        Assert.False(options.activeSelf);
        Assert.NotNull(GameObject.Find("Help"));
        // Continue has the map loaded within 0.2 s.
        Run("click Continue", "wait 0.2");
        Assert.Equal("Map", Application.loadedLevelName);
    }

    [Fact]
    public void IdleMainMenuReturnsToTheSplashWithSoundOn()
    {
        Engine.Reset(); Fresh();
        cscr_Options.bool_mute = false;
        Open("Main Menu");
        // The menu is still open at 59 s idle and back on the splash by 61 s, so the idle limit
        // lies between the two.
        Run("wait 59");
        Assert.Equal("Main Menu", Application.loadedLevelName);
        Run("wait 2");
        Assert.Equal("Splashscreen", Application.loadedLevelName);
        // Two Space presses a second apart, as in the splash test, bring the main menu back.
        Run("key Space", "wait 1", "key Space", "wait 1");
        Assert.Equal("Main Menu", Application.loadedLevelName);
    }

    [Fact]
    public void NewGameResetsTheSaveAndOpensTheMapQuitEnds()
    {
        Engine.Reset(); Fresh(); Open("Main Menu");
        // A saved level of 5 must be wiped by starting a new game.
        cscr_SaveManager.SaveLevel(5);
        Run("click NewGame", "click ButtonClickStartNewGame", "wait 0.2");
        Assert.Equal("Map", Application.loadedLevelName);
        // Both the save manager and the local save file read back level 0.
        Assert.Equal(0, cscr_SaveManager.GetLastLevel());
        Assert.Equal(0, cs_LocalSave.Load().LastLevel);

        Engine.LoadLevel("Main Menu");
        // ButtonClickDisappearWindow closes the exit dialog without quitting; only
        // ButtonClickExitGame then requests the quit.
        Run("wait 0.1", "click Exit", "click ButtonClickDisappearWindow");
        Assert.False(Find<cscr_EndScreen>().xbox_exitgame.gameObject.activeSelf);
        Assert.False(Engine.QuitRequested);
        Run("click Exit", "click ButtonClickExitGame");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void OptionsApplyWritesTheKeysCancelKeepsTheOldValues()
    {
        Engine.Reset(); Fresh();
        // The background volume starts at 0.5. Music_-0.1 lowers it by 0.1 only inside the open
        // options screen until Apply.
        cscr_Options.flt_volume_background = 0.5f;
        cscr_Options.bool_mute = false;
        Open("Main Menu");
        Run("click Options", "click Music_-0.1", "click Btn_Cancel");
        Assert.Equal(0.5f, cscr_Options.flt_volume_background);
        // Cancel also puts the screen's slider back, not only the stored option.
        Assert.Equal(0.5f, Find<cscr_OptionsScreen>().xsl_background_volume.flt_Slider);

        Run("click Options", "click Music_-0.1", "click Btn_Apply");
        // Apply writes all seven option keys and leaves time running at scale 1.
        string[] keys = { "MouseSensitivity", "Resolution", "VolumeBackground", "VolumeSFX", "Mute", "Qualitylevel", "Fullscreen" };
        Assert.True(keys.All(PlayerPrefs.HasKey));
        Assert.Equal(1f, Time.timeScale);

        // A restart reads the options back from the PlayerPrefs file.
        Engine.Reset();
        // The value is zeroed and the static constructor rerun through reflection. It must read
        // 0.5 - 0.1 = 0.4 back from the PlayerPrefs file, because GAME_DATA_DIR still points at
        // the same folder after Engine.Reset.
        cscr_Options.flt_volume_background = 0f;
        typeof(cscr_Options).TypeInitializer.Invoke(null, null);
        Assert.Equal(0.4f, cscr_Options.flt_volume_background, 3);
    }

    [Fact]
    public void HelpPagesThroughTheTopicsWhilePaused()
    {
        Engine.Reset(); Fresh(); Open("Main Menu");
        Run("click HelpCredits");
        XBox content = GameObject.Find("Help Content").GetComponent<XBox>();
        // Help opens on the Controls page with time stopped.
        Assert.Equal("Controls", content.Image.name);
        Assert.Equal(0f, Time.timeScale);
        // Two Next presses from Controls reach Credits. The Previous below shows that Objectives
        // sits between them.
        Run("click ButtonNext", "click ButtonNext");
        Assert.Equal("Credits", content.Image.name);
        // On the last page Next is disabled.
        Run("click ButtonNext", "click ButtonPrevious");
        Assert.Equal("Objectives", content.Image.name);
        Run("click ButtonClose");
        // Close removes the Help object and restores the time scale.
        Assert.Null(GameObject.Find("Help"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ProgressIsSavedLoadedAndMirrored()
    {
        // saved keeps the first folder so it can be used again after a second, empty one.
        Engine.Reset(); string saved = Fresh(); Open("Main Menu");
        cscr_SaveManager.SaveLevel(4);
        Engine.Reset(); Fresh(); Open("Main Menu");
        // The new empty folder holds no save, so the last level reads 0.
        Assert.Equal(0, cscr_SaveManager.GetLastLevel());
        Engine.Reset();
        // Pointing the variable back at the first folder before Open brings level 4 back.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", saved);
        Open("Main Menu");
        Assert.Equal(4, cscr_SaveManager.GetLastLevel());

        // With a Steam folder set, a save goes there as well as to the local file.
        Environment.SetEnvironmentVariable("GAME_STEAM_DIR", NewDir());
        try
        {
            cscr_SaveManager.SaveLevel(6);
            // The local file is lost; the next start takes the cloud copy.
            File.Delete(Path.Combine(saved, "localGOASave.dat"));
            Engine.Reset(); Open("Main Menu");
            Assert.Equal(6, cscr_SaveManager.GetLastLevel());
            // The start also writes the cloud level back into a new local save.
            Assert.Equal(6, cs_LocalSave.Load().LastLevel);
        }
        finally { Environment.SetEnvironmentVariable("GAME_STEAM_DIR", null); }
    }

    [Fact]
    public void LoadingScreenShowsProgressThenTheScene()
    {
        Engine.Reset(); Fresh(); Open("Main Menu");
        Run("click Continue");
        // One host step after Continue catches the loading bar mid-load.
        Engine.Step(Host.Program.Step);
        XProgressBar bar = Find<cscr_LoadingBar>().GetComponent<XProgressBar>();
        Assert.True(bar.progress > 0f);
        // The text is the progress truncated to whole percent, so 0.427 gives "42%".
        Assert.Equal((int)(bar.progress * 100) + "%", bar.Text);
        Run("wait 0.1");
        Assert.Equal("Map", Application.loadedLevelName);
        // Once the map has loaded, the loading bar object is gone.
        Assert.Null(Find<cscr_LoadingBar>());
    }

    [Fact]
    public void MapUnlocksUpToTheSaveAndEntersTheChosenLevel()
    {
        Engine.Reset(); Fresh();
        // After SaveLevel(2, 1) the map enables buttons up to index 2 (Level 3), disables index 3,
        // and highlights Level 2.
        cscr_SaveManager.SaveLevel(2, 1);
        Open("Map");
        XButton[] buttons = Find<cscr_MapGUI>().xbutton_buttons;
        Assert.True(buttons[2].enabled);
        Assert.False(buttons[3].enabled);
        Assert.Equal("Level 2 Highlight", buttons[1].style.normal.background.name);
        // Level 5 is locked, so clicking it leaves its plain image.
        Run("click Level 5");
        Assert.Equal("Level 5", buttons[4].style.normal.background.name);
        // Choosing Level 3 takes the highlight off Level 2.
        Run("click Level 3");
        Assert.Equal("Level 2", buttons[1].style.normal.background.name);
        // The volume is read before Enter so the fade shows right after the click.
        float volume = Theme.volume;
        Run("click EnterMission");
        // The theme fades while a mission loads.
        Assert.True(Theme.volume < volume);
        Run("wait 0.2");
        Assert.Equal("Level_3", Application.loadedLevelName);
    }

    [Fact]
    public void MapNewGameSelectsLevel1AndEnterWithNoSelectionLeavesTheMapUsable()
    {
        Engine.Reset(); Fresh();
        cscr_SaveManager.SaveLevel(5, 4);
        Open("Map");
        // The click sound lasts 0.1 s, so its flag is set while NewGame runs.
        FieldInfo length = typeof(AudioClip).GetField("m_Length", BindingFlags.NonPublic | BindingFlags.Instance);
        // The private length field of AudioClip is set by reflection. It is reset to 0 in finally
        // so the shared click clip does not keep this length in later tests.
        length.SetValue(cscr_OptionsStatic.ac_button_menu, 0.1f);
        try
        {
            cscr_MapGUI map = Find<cscr_MapGUI>();
            map.NewGame();
            // After NewGame, Level 5 at index 4 loses its highlight and Level 1 gets it.
            Assert.Equal("Level 5", map.xbutton_buttons[4].style.normal.background.name);
            Assert.Equal("Level 1 Highlight", map.xbutton_buttons[0].style.normal.background.name);
            // Waiting past the 0.1 s click sound before Enter loads Level_1.
            Run("wait 0.2", "click EnterMission", "wait 0.3");
            Assert.Equal("Level_1", Application.loadedLevelName);

            // After the last mission the last played index has no button, so nothing is selected.
            Engine.Reset(); Fresh();
            // 20 is beyond the last map button.
            cscr_SaveManager.SaveLevel(20);
            Open("Map");
            // The first Enter, with nothing selected, leaves the map open. Choosing Level 4 and
            // pressing Enter then loads it.
            Run("click EnterMission", "wait 0.2", "click Level 4", "click EnterMission", "wait 0.3");
            Assert.Equal("Level_4", Application.loadedLevelName);
        }
        finally { length.SetValue(cscr_OptionsStatic.ac_button_menu, 0f); }
    }

    [Fact]
    public void PlayScalesByTheEffectVolumeOnceAndAFadeOutEndsWhileOtherSoundsStart()
    {
        Engine.Reset(); Fresh(); Open("Map");
        cscr_AudioManager audio = cscr_AudioManager.Instance;
        audio.SFXAudioVolume = 0.5f;
        AudioSource a = new GameObject("A").AddComponent<AudioSource>(), b = new GameObject("B").AddComponent<AudioSource>();
        // With an effect volume of 0.5 the source must end at 0.5, the scaling applied once and
        // not squared to 0.25.
        audio.Play(audio.mainSound, a.transform, false);
        Assert.Equal(0.5f, a.volume);
        audio.Play(audio.mainSound, a.transform, false, 1f, true, 1f);
        // a starts fading out and b begins 0.1 s later while that fade runs. 1.5 s on, a has
        // stopped and b still plays.
        audio.Stop(a.transform, 1f);
        Run("wait 0.1");
        audio.Play(audio.mainSound, b.transform, false, 1f, true, 1f);
        Run("wait 1.5");
        Assert.False(a.isPlaying);
        Assert.True(b.isPlaying);
    }

    [Theory]
    [InlineData("Main Menu", "Main Theme")]
    [InlineData("Map", "Main Theme")]
    [InlineData("EndBriefing", "Briefing Theme")]
    [InlineData("End Scene", "End Theme")]
    public void EachSceneSetsItsTheme(string scene, string clip)
    {
        Engine.Reset(); Fresh(); Open(scene);
        // Each scene's theme object carries that scene's clip and is playing.
        Assert.Equal(clip, Theme.clip.name);
        Assert.True(Theme.isPlaying);
    }

    [Fact]
    public void EndBriefingAndEndSceneLeadBackToTheMainMenu()
    {
        Engine.Reset(); Fresh(); Open("EndBriefing");
        // Enter on the end briefing goes to the map, while Continue goes to the end scene.
        Run("click EnterButton", "wait 0.1");
        Assert.Equal("Map", Application.loadedLevelName);
        Engine.LoadLevel("EndBriefing");
        Run("wait 0.1", "click ContinueButton", "wait 0.2");
        Assert.Equal("End Scene", Application.loadedLevelName);
        // Escape in the end scene followed by 8.2 s leads to the main menu.
        Run("key Escape", "wait 8.2");
        Assert.Equal("Main Menu", Application.loadedLevelName);
    }
}
