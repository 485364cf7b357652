/*
 * Plays mission levels through the host the way a player would. Open loads Level_N with a seeded
 * random generator and a fresh data folder, and can pass the briefing and buy a fleet; StartClick
 * then releases the start gate. Tests then send clicks, keys and waits and check mission state,
 * the armory, camera, selection, pathing, waves, boarding, end screens, lighting, and the
 * real-time timers behind GUI and texture animations. Mission, Objective and Rig are read afresh
 * on each use, so they follow the current level after a reload.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MissionTests
{
    // A click on open water, away from the ships and the GUI: it passes the start gate.
    const string StartClick = "click 900 150";
    const string NextWave = "click NextWave";

    static cscr_Mission Mission { get { return cscr_Mission.CurrentMission; } }
    static cscr_CivilianUnit Objective { get { return Mission.arr_objectives[0]; } }
    static cscr_CameraContainer Rig { get { return cscr_CameraContainer.MainCameraContainer; } }

    static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

    static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Program.Execute(command);
    }

    /// <summary>
    /// Loads Level_N on a fresh engine and save folder; with deploy, passes the briefing and, but on the
    /// preset level, buys two patrol boats and two frigates in the armory.
    /// </summary>
    static void Open(int level, bool deploy = false)
    {
        Engine.Reset();
        // Seeding with the level number makes each level's random choices repeat from run to run.
        UnityEngine.Random.InitState(level);
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Environment.SetEnvironmentVariable("GAME_STEAM_DIR", null);
        Host.Program.Setup();
        Engine.LoadLevel("Level_" + level);
        // The pointer is put at (512, 384) before the first frames run, so those frames see a
        // fixed position.
        InputDevice.MoveMouse(512, 384);
        Host.Program.Frames(0.1f);
        if (deploy)
            Run("click EnterButton");
        if (deploy && level != Host.MissionScenes.PresetFleetLevel)
            Run("click PlusButton 0", "click PlusButton 0", "click PlusButton 1", "click PlusButton 1", "click EnterButton");
    }

    /// <summary>Clicks the screen point of a world position.</summary>
    static void ClickAt(Vector3 world, int button = 0)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        // Screen points count y from the bottom while host clicks count from the top, hence
        // Screen.height - p.y. Invariant formatting keeps a dot as the decimal separator, and
        // button 1 sends a right click.
        Run(FormattableString.Invariant($"{(button == 0 ? "click" : "rclick")} {p.x} {Screen.height - p.y}"));
    }

    static string Popup
    {
        // Every open popup is joined, so a second popup at the same time shows up as an extra
        // name.
        get { return string.Join(",", Object.FindObjectsOfType<cscr_TutorialPopup>().Select(p => p.GetComponent<XBox>().style.normal.background.name)); }
    }

    [Fact]
    public void BriefingListsTheObjectivesEnterOpensTheArmoryPostponeGoesToTheMap()
    {
        Open(3);
        // A freshly loaded level opens paused on the briefing.
        Assert.True(cscr_Flags.Paused);
        // The objective labels, ordered by name, must carry the mission's objective strings in the
        // same order.
        Assert.Equal(Mission.strarr_objectives, Object.FindObjectsOfType<XLabel>().Where(l => l.name.StartsWith("Objective")).OrderBy(l => l.name).Select(l => l.Text));
        Assert.Contains(Engine.Drawn, d => d.Text == "Lose: Boarded");
        Run("click EnterButton");
        Assert.Null(Find<cscr_BriefingGUI>());
        // Enter swaps the briefing for the armory with none of the 10 points spent.
        Assert.Equal("0 / 10", Find<cscr_ArmoryGUI>().xlabel_counter.Text);

        Open(3);
        Run("click PostponeButton", "wait 1");
        Assert.Equal("Map", Application.loadedLevelName);

        // With a click sound that lasts, Enter leaves the panel in the middle of it; shown again, its
        // buttons still answer.
        Open(3);
        FieldInfo length = typeof(AudioClip).GetField("m_Length", BindingFlags.NonPublic | BindingFlags.Instance);
        length.SetValue(cscr_OptionsStatic.ac_button_menu, 0.1f);
        try
        {
            cscr_BriefingGUI briefing = Find<cscr_BriefingGUI>();
            Run("click EnterButton");
            // Enable and PostponeButton are called straight after Enter, while the click sound
            // still runs. Postpone must still lead to the map.
            briefing.Enable();
            briefing.PostponeButton();
            Run("wait 1");
            Assert.Equal("Map", Application.loadedLevelName);
        }
        finally { length.SetValue(cscr_OptionsStatic.ac_button_menu, 0f); }
    }

    [Fact]
    public void ArmoryDeploysOnlyWhenAllPointsAreSpentAndAPresetFleetSkipsIt()
    {
        Open(2);
        // A saved fleet that does not spend the budget exactly is dropped, its points too.
        PlayerPrefs.SetInt(cscr_OptionsStatic.id_savedUnits, 1);
        PlayerPrefs.SetString(cscr_OptionsStatic.key_savedUnits, "1,0,0,0");
        // Enter, a destroyer at 5 points, then Enter again: with only 5 of 10 spent, nothing
        // deploys.
        Run("click EnterButton", "click PlusButton 2", "click EnterButton");
        Assert.Equal("5 / 10", Find<cscr_ArmoryGUI>().xlabel_counter.Text);
        Assert.Empty(cscr_Armory.Instance.ChosenUnits);
        // 5 + 3 = 8; a second frigate (11) is refused.
        Run("click PlusButton 1", "click PlusButton 1");
        Assert.Equal("8 / 10", Find<cscr_ArmoryGUI>().xlabel_counter.Text);
        // Dropping a frigate and adding a patrol boat and a frigate gives 5 + 2 + 3 = 10, and the
        // fleet deploys.
        Run("click MinusButton 1", "click PlusButton 0", "click PlusButton 1", "click EnterButton");
        Assert.Equal(new[] { "Patrol Boat", "Frigate", "Destroyer" }, cscr_Armory.Instance.ChosenUnits.Select(u => u.name));
        Transform spawns = GameObject.FindWithTag("Player").transform;
        // Each chosen ship stands on the spawn point of the same index under the Player-tagged
        // object.
        Assert.All(cscr_Armory.Instance.ChosenUnits.Select((u, i) => (u.transform.position - spawns.GetChild(i).position).magnitude), d => Assert.True(d < 0.01f));
        Assert.Null(Find<cscr_ArmoryGUI>());
        Assert.False(cscr_Flags.Paused);
        Assert.Equal(MissionState.TUTORIAL, Mission.MissionState);

        Open(Host.MissionScenes.PresetFleetLevel);
        Run("click EnterButton");
        // The preset level deploys clones of its fleet without an armory step.
        Assert.Equal(new[] { "Patrol Boat(Clone)", "Frigate(Clone)" }, cscr_Armory.Instance.ChosenUnits.Select(u => u.name));
        // One gun a ship, each made once: a second copy would be left in the scene with no ship.
        cscr_Turret[] guns = Object.FindObjectsOfType<cscr_Turret>();
        Assert.Equal(new[] { "Gun", "Gun" }, guns.Select(t => t.str_equipmentName));
        Assert.All(cscr_Armory.Instance.ChosenUnits, u => Assert.Contains(u.es_equipmentslots[0].Equipment, guns));
        Assert.False(cscr_Flags.Paused);
        Assert.DoesNotContain(Engine.Drawn, d => d.Text == "Armory");
    }

    [Fact]
    public void StartGateHoldsTheWavesUntilAClickOutsideTheHelpDialog()
    {
        Open(2, deploy: true);
        Assert.Contains(Engine.Drawn, d => d.Text == "Click to start the mission");
        Run("click NextButton");
        Assert.Equal("Right-click the water to send it there.", Find<cscr_HelpDialog>().xlbl_text.Text);
        // With the dialog closed and 15 s passed, the mission is still in the tutorial state with
        // no wave started.
        Run("click PreviousButton", "click CloseButton", "wait 15");
        Assert.Null(Find<cscr_HelpDialog>());
        Assert.Equal(MissionState.TUTORIAL, Mission.MissionState);
        Assert.Equal(0, Mission.int_currentWave);
        // A click outside the dialog passes the gate and removes the start object and its prompt.
        Run(StartClick);
        Assert.Equal(MissionState.BEFORE_FIRST_WAVE, Mission.MissionState);
        Assert.Null(cscr_StartLevel.instance);
        Assert.DoesNotContain(Engine.Drawn, d => d.Text == "Click to start the mission");
    }

    [Fact]
    public void TutorialPopupsFollowClicksAndSelectionOnLevel1()
    {
        Open(1, deploy: true);
        Run("wait 0.1");
        Assert.Equal("Tutorial 1.1", Popup);
        // While the first popup shows, the camera rig does not take all input.
        Assert.False(Rig.AllowAllInput);
        // Clicks on the help dialog close popups without starting the mission.
        Run("click 100 100", "wait 0.1");
        Assert.Equal("Tutorial 1.2", Popup);
        // Pressing 1 after the 6 s wait brings popup 1.3 and full camera input.
        Run("wait 6", "key Alpha1", "wait 0.1");
        Assert.Equal("Tutorial 1.3", Popup);
        Assert.True(Rig.AllowAllInput);
        // The preset ship's gun lets the tutorial go on; the later popups time out.
        foreach (string popup in new[] { "Tutorial 1.4", "Tutorial 1.5", "Tutorial 1.6" })
        {
            // Each later popup appears within 5 s and is gone within the following 6.
            Run("wait 5");
            Assert.Equal(popup, Popup);
            Run("wait 6");
        }
        Assert.Equal(MissionState.TUTORIAL, Mission.MissionState);
        Run(StartClick);
        Assert.Equal(MissionState.BEFORE_FIRST_WAVE, Mission.MissionState);
        // This waits up to 120 s for the first pirate to board the objective, and that boarding
        // brings popup 1.7.
        for (int i = 0; i < 120 && Objective.RemainingPirates == 0; i++) Run("wait 1");
        Run("wait 0.1");
        Assert.Equal("Tutorial 1.7", Popup);
    }

    [Fact]
    public void CameraPansFocusesRotatesAndZooms()
    {
        Open(2, deploy: true);
        Run(StartClick, "wait 1");
        Vector3 start = Rig.transform.position;
        Run("hold RightArrow", "wait 0.5", "release RightArrow");
        // Holding the right arrow for half a second moves the rig more than 10 units along x.
        Assert.True(Rig.transform.position.x > start.x + 10);

        // A double click focuses a ship and follows it; panning stops that and Space resumes it.
        Transform ship = cscr_Armory.Instance.ChosenUnits[2].transform;
        ClickAt(ship.position);
        // Two clicks 0.04 s apart on the same ship count as a double click.
        Run("wait 0.04");
        ClickAt(ship.position);
        Run("wait 3");
        Assert.True((Rig.transform.position - ship.position).magnitude < 1);
        Run("hold UpArrow", "wait 0.5", "release UpArrow");
        Assert.True((Rig.transform.position - ship.position).magnitude > 10);
        Run("key Space", "wait 3");
        Assert.True((Rig.transform.position - ship.position).magnitude < 1);

        // A middle-button drag turns the camera, the wheel zooms.
        Run("drag 400 384 600 384 2");
        Assert.InRange(Rig.transform.eulerAngles.y, 10f, 90f);
        Run("scroll 1", "wait 1");
        Assert.True(Rig.ZoomLevel > 0.5f);
    }

    [Fact]
    public void SelectedShipsPathToTheRightClickedPointKeepingTheirOffset()
    {
        Open(2, deploy: true);
        Run(StartClick, "wait 1");
        cscr_PlayerUnit[] ships = cscr_Armory.Instance.ChosenUnits;
        // A drag box over the first two ships selects both.
        Vector3 a = Camera.main.WorldToScreenPoint(ships[0].transform.position), b = Camera.main.WorldToScreenPoint(ships[1].transform.position);
        // The box corners sit 20 pixels outside each ship, with y flipped to top-down screen
        // coordinates.
        Run(FormattableString.Invariant($"drag {a.x - 20} {Screen.height - a.y - 20} {b.x + 20} {Screen.height - b.y + 20}"));
        Assert.Equal(new[] { ships[0], ships[1] }, Find<cscr_SelectionManager>().arr_selection);

        // A plain click replaces the two-ship selection with the one ship.
        ClickAt(ships[0].transform.position);
        Assert.Equal(new[] { ships[0] }, Find<cscr_SelectionManager>().arr_selection);
        Assert.True(ships[0].gobj_selectionIndicator.activeSelf);
        // Held shift adds a clicked ship (after the double-click time).
        Run("hold LeftShift", "wait 0.2");
        ClickAt(ships[1].transform.position);
        Run("release LeftShift");
        Assert.Equal(new[] { ships[0], ships[1] }, Find<cscr_SelectionManager>().arr_selection);

        Vector3 target = new Vector3(-60, 0, -40);
        // The offset is taken before the order, because the second ship should end near target +
        // offset.
        Vector3 offset = ships[1].transform.position - ships[0].transform.position;
        ClickAt(target, 1);
        Run("wait 15");
        Assert.True((ships[0].transform.position - target).magnitude < 6);
        Assert.True((ships[1].transform.position - (target + offset)).magnitude < 6);
        // The unselected third ship stays on its spawn point.
        Assert.True((ships[2].transform.position - GameObject.FindWithTag("Player").transform.GetChild(2).position).magnitude < 0.01f);
    }

    [Fact]
    public void ShipPathsAroundAnObstacleAndStaysPutForAnUnreachablePoint()
    {
        Open(2, deploy: true);
        cscr_PlayerUnit ship = cscr_Armory.Instance.ChosenUnits[0];
        Vector3 start = ship.transform.position, target = start + new Vector3(0, 0, 70);
        // A wall 12 x 2 cells across the straight line to the target.
        var wall = new GameObject("Wall").AddComponent<cscr_Obstacle>().GetComponent<cscr_GridObject>();
        wall.transform.position = start + new Vector3(0, 0, 35);
        wall.Type = cscr_GridObject.GridType.Obstacle;
        wall.flt_gridX = 12;
        wall.flt_gridY = 2;
        Run(StartClick, "wait 1");
        ClickAt(ship.transform.position);
        ClickAt(target, 1);
        bool hitWall = false;
        // Up to 30 one-second waits; after each one, the ship's position is checked against the
        // wall.
        for (int i = 0; i < 30 && (ship.transform.position - target).magnitude > 6; i++)
        {
            Run("wait 1");
            hitWall |= wall.IsInsideMe(ship.transform.position);
        }
        Assert.True((ship.transform.position - target).magnitude < 6);
        Assert.False(hitWall);

        Vector3 stopped = ship.transform.position;
        // A point inside the wall cannot be reached, so the ship stays within 1 unit of where it
        // stopped.
        ClickAt(wall.transform.position, 1);
        Run("wait 3");
        Assert.True((ship.transform.position - stopped).magnitude < 1);
    }

    [Fact]
    public void WavesStartOnTimeOrEarlyAndPiratesSailToTheObjectiveAndBoardIt()
    {
        Open(2, deploy: true);
        // 9.5 s after the start click the first wave has not come; 0.6 s later it has, so it
        // starts between 9.5 and 10.1 s.
        Run(StartClick, "wait 9.5");
        Assert.Equal(MissionState.BEFORE_FIRST_WAVE, Mission.MissionState);
        Assert.Empty(Object.FindObjectsOfType<cscr_AIUnit>());
        Run("wait 0.6");
        Assert.Equal(MissionState.PLAYING, Mission.MissionState);
        Assert.Equal(2, Mission.Remaining);
        int merit = cscr_Armory.Instance.Merit;
        // Calling the next wave early moves to wave 2, raises the remaining count to 3 and awards
        // merit.
        Run(NextWave, "wait 1");
        Assert.Equal(2, Mission.int_currentWave);
        Assert.Equal(3, Mission.Remaining);
        Assert.True(cscr_Armory.Instance.Merit > merit);

        Run("wait 20");
        // After 20 s at least 3 pirates are aboard and the capture value is above 0.
        Assert.True(Objective.RemainingPirates >= 3);
        Assert.True(Objective.CaptureValue > 0);
    }

    /// <summary>A second civilian ship at anchor: it has the objective's path but no mover.</summary>
    static cscr_CivilianUnit Moored(LoseCondition lose)
    {
        cscr_CivilianUnit ship = null;
        Engine.Build(() =>
        {
            // Docks, spawns, pirates and stages are empty arrays, so the ship has no crew and no
            // stage models. Its detection radius is 6.
            ship = new GameObject("Moored Ship").AddComponent<cscr_CivilianUnit>();
            ship.transform.position = new Vector3(60, 0, 40);
            ship.loseCondition = lose;
            ship.DetectionRadius = new cscr_GridObjectRadius(6);
            ship.gobj_objectivePath = Objective.gobj_objectivePath;
            ship.gobj_dockPoints = new GameObject[0];
            ship.trf_pirateSpawns = new Transform[0];
            ship.pir_pirates = new cscr_Pirate[0];
            ship.stagesOfTarget = new GameObject[0];
        });
        return ship;
    }

    static Mesh Indicator(cscr_CivilianUnit ship)
    {
        // The private rangeIndicatorMesh field is read by reflection, with flags covering instance
        // and static members so the lookup finds it either way.
        return (Mesh)typeof(cscr_CivilianUnit).GetField("rangeIndicatorMesh", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(ship);
    }

    [Fact]
    public void PiratesAboardAtTheStartAreSeatedOnceAndTheStageModelFollowsTheirCount()
    {
        // Level 4's objective starts with four pirates aboard.
        Open(4, deploy: true);
        // Level 4's four starting pirates are counted and instanced exactly once each.
        Assert.Equal(4, Objective.RemainingPirates);
        Assert.Equal(4, Objective.InstancedPirates.Count);
        Run(StartClick, NextWave, "wait 1");
        // Two more make 6 aboard, which brings up the stage2 model.
        Objective.AddPirate();
        Objective.AddPirate();
        Run("wait 0.1");
        Assert.True(Objective.transform.Find("stage2") != null);
        // Down one stage: the lower model comes back.
        Objective.GetPirate(false);
        Run("wait 0.1");
        Assert.True(Objective.transform.Find("stage2") == null);
        Assert.True(Objective.transform.Find("stage1") != null);
    }

    [Fact]
    public void EachInRangeShipKeepsItsOwnRangeIndicatorAShipWithAPathButNoMoverToo()
    {
        Open(5, deploy: true);
        Run(StartClick, NextWave, "wait 1");
        // The objective's mesh is kept so the test can show the later ship does not replace it.
        Mesh own = Indicator(Objective);
        Assert.True(own != null);
        cscr_CivilianUnit moored = Moored(LoseCondition.InRange);
        Run("wait 0.5");
        Assert.True(Indicator(moored) != null);
        Assert.Same(own, Indicator(Objective));
        // Destroying the moored ship leaves the objective with the very same mesh.
        Object.Destroy(moored.gameObject);
        Run("wait 0.1");
        Assert.True(Indicator(Objective) == own && own != null);
    }

    [Fact]
    public void ABoatPlacedDockedHandsItsCrewToTheObjectiveOnceAndARetreatingBoatKeepsRetreating()
    {
        Open(2, deploy: true);
        Run(StartClick, NextWave, "wait 1");
        cscr_AIUnit docked = Mission.wave_waves[1].units[0];
        // The second wave's first boat is marked docked before its wave is sent.
        docked.es_state = EnemyState.Docked;
        Run(NextWave, "wait 1");
        Assert.Equal(EnemyState.Docked, docked.es_state);
        // The boat stays docked and the objective ends with 3 pirates, so no crew is handed over
        // twice.
        Assert.Equal(3, Objective.RemainingPirates);

        // Its target leaves the level while another objective is in it.
        cscr_AIUnit boat = Mission.wave_waves[0].units[0];
        // A second objective keeps a target in the level after the first is moved 1000 units away.
        Mission.arr_objectives = new[] { Objective, Moored(LoseCondition.Captured) };
        boat.Retreat();
        Objective.transform.position = new Vector3(1000, 0, 1000);
        Run("wait 0.5");
        // The retreating boat is not turned back when its target leaves.
        Assert.Equal(EnemyState.Retreating, boat.es_state);
    }

    [Theory]
    [InlineData(1, "board 2", "")]
    [InlineData(2, "board 8", "The target was fully captured by pirates.")]
    [InlineData(2, "kill", "")]
    [InlineData(3, "board 1", "The sailing boats were captured by pirates.")]
    [InlineData(3, "route", "")]
    [InlineData(4, "free", "")]
    [InlineData(14, "board 1", "The pirates came too close to the cruise ship.")]
    [InlineData(6, "wait 40", "The pirates escaped.")]
    [InlineData(6, "kill", "")]
    [InlineData(7, "wait 40", "The pirates escaped.")]
    [InlineData(7, "kill", "")]
    [InlineData(8, "rescue", "")]
    [InlineData(9, "board 8", "The target was fully captured by pirates.")]
    [InlineData(9, "leader", "")]
    [InlineData(9, "board 8 leader", "The target was fully captured by pirates.")]
    [InlineData(10, "route", "The pirates escaped.")]
    public void EachWinAndLoseConditionEndsTheMission(int level, string action, string reason)
    {
        Open(level, deploy: true);
        Run(StartClick, NextWave, "wait 1");
        // The action's first word picks a case, and the rest is its count or the leader flag.
        string[] words = action.Split(' ');
        switch (words[0])
        {
            case "board":
                // Level 1 still wins with 2 pirates aboard, while 8 on levels 2 and 9 lose.
                for (int i = 0; i < int.Parse(words[1]); i++) Objective.AddPirate();
                // The leader captured in the same frame does not turn the loss into a win.
                if (words.Length > 2) Mission.HasCapturedPirateLeader = true;
                break;
            case "route":
                // With the objective's mover stopped, level 3 is won and level 10 is lost to
                // escape.
                Objective.GridObject.Mover.Stop(true);
                break;
            case "leader":
                Mission.HasCapturedPirateLeader = true;
                break;
            case "kill":
            case "rescue":
            case "free":
                while (Mission.int_currentWave < Mission.wave_waves.Count) Run(NextWave, "wait 0.5");
                foreach (cscr_AIUnit ai in Object.FindObjectsOfType<cscr_AIUnit>()) ai.CurrentHealth = 0;
                Run("wait 0.1");
                // The pirates aboard are taken off; the C4 then counts down and sinks the ship.
                while (words[0] == "free" && Objective.RemainingPirates > 0) Objective.GetPirate(false);
                if (words[0] == "free") Run("wait 15");
                if (words[0] == "rescue")
                    foreach (cscr_Wreck wreck in Object.FindObjectsOfType<cscr_Wreck>())
                        for (cscr_Pirate p; (p = wreck.GetCastaway(true)) != null;) Object.Destroy(p.gameObject);
                break;
            default:
                // Anything else, such as wait 40, is passed to the host as a command.
                Run(action);
                break;
        }
        // Six seconds let the end screen appear.
        Run("wait 6");
        bool won = reason == "";
        Assert.Equal(won ? MissionState.VICTORIOUS : MissionState.DEFEATED, Mission.MissionState);
        Assert.True(cscr_Flags.Paused);
        cscr_EndScreen end = Find<cscr_EndScreen>();
        Assert.True((won ? end.xbox_winningscreen : end.xbox_losingscreen).gameObject.activeSelf);
        // A win has no reason text; a loss shows the reason given for its case.
        Assert.Equal(reason, won ? "" : end.xlbl_loseReason.Text);
    }

    [Fact]
    public void ADestroyedObjectiveShowsTheLossOnce()
    {
        Open(2, deploy: true);
        Run(StartClick, NextWave, "wait 1");
        // Ending the mission with the objective itself as the cause reports that the target was
        // destroyed.
        Mission.MissionEnded(Objective);
        Run("wait 8");
        cscr_EndScreen end = Find<cscr_EndScreen>();
        Assert.Equal("You destroyed the target.", end.xlbl_loseReason.Text);
        // No other end screen waits behind this one.
        end.HideAllSubScreens();
        // Hiding the screens and resuming play would let any queued second loss screen show within
        // 3 s.
        cscr_Util.Resume();
        Run("wait 3");
        Assert.False(end.xbox_losingscreen.gameObject.activeSelf);
    }

    [Theory]
    [InlineData("board 8", "ButtonClickNo", "Map")]
    [InlineData("board 8", "ButtonClickMainMenu", "Main Menu")]
    [InlineData("kill", "ButtonClickNextMission", "Map")]
    [InlineData("board 8", "ButtonClickRestartMission", "Level_2")]
    public void EndScreenButtonsLeaveTheMissionAndRestartKeepsTheFleet(string action, string button, string scene)
    {
        Open(2, deploy: true);
        Run(StartClick, NextWave, "wait 1");
        if (action == "kill")
        {
            Run(NextWave, "wait 1");
            // kill also calls the next wave and zeroes every pirate boat's health, while the other
            // cases lose by boarding 8 pirates.
            foreach (cscr_AIUnit ai in Object.FindObjectsOfType<cscr_AIUnit>()) ai.CurrentHealth = 0;
        }
        else
            for (int i = 0; i < 8; i++) Objective.AddPirate();
        // After the end screen appears, the button is clicked and the next scene is given 1 s.
        Run("wait 6", "click " + button, "wait 1");
        Assert.Equal(scene, Application.loadedLevelName);
        // Only the reloaded level's cursor keeps a timer.
        Assert.Equal(scene == "Level_2" ? 1 : 0, Object.FindObjectsOfType<cscr_Timer>().Length);
        if (scene != "Level_2")
            return;
        // The briefing theme plays again after the loading fade.
        Assert.True(GameObject.FindWithTag("ThemeSound").GetComponent<AudioSource>().isPlaying);
        Run("click EnterButton");
        // The restart keeps the fleet bought in Open: two patrol boats, two frigates and all 10
        // points spent.
        Assert.Equal(new[] { "2", "2", "0", "0" }, Find<cscr_ArmoryGUI>().xlabel_unitcounters.Select(l => l.Text));
        Assert.Equal("10 / 10", Find<cscr_ArmoryGUI>().xlabel_counter.Text);
        Run("click EnterButton");
        Assert.Equal(4, cscr_Armory.Instance.ChosenUnits.Length);
    }

    [Fact]
    public void PauseMenuPausesAndLeadsToItsDialogsAndOptions()
    {
        Open(2, deploy: true);
        // Escape pauses the game, stops time, turns on the camera blur and shows the pause menu.
        Run(StartClick, "key Escape");
        Assert.True(cscr_Flags.Paused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Camera.main.GetComponent<BlurEffect>().enabled);
        Assert.Contains(Engine.Drawn, d => d.Text == "Paused");
        Run("click ButtonClose");
        Assert.False(cscr_Flags.Paused);
        Assert.DoesNotContain(Engine.Drawn, d => d.Text == "Paused");

        // Cancel in the options returns to the pause menu rather than closing it.
        Run("key Escape", "click ButtonOptions");
        Assert.Contains(Engine.Drawn, d => d.Text == "Options");
        Run("click Btn_Cancel");
        Assert.Contains(Engine.Drawn, d => d.Text == "Paused");
        Run("click ButtonRestart");
        Assert.Contains(Engine.Drawn, d => d.Text == "Restart the mission?");
        // Closing the restart dialog, then Exit and No, leads to the map.
        Run("click ButtonClickDisappearWindow", "click ButtonExit", "click ButtonClickNo", "wait 1");
        Assert.Equal("Map", Application.loadedLevelName);
    }

    [Fact]
    public void WinningLevel10SetsTheStatsAndMission10Complete()
    {
        Open(10, deploy: true);
        // The stat is reset first, so the achievement check starts false whatever an earlier test
        // left.
        cs_StatManager.Instance.InvokeStatUpdate("LastLevelCompleted", 0, typeof(int));
        Assert.False(new MISSION_10_COMPLETE().CheckUnlockStatus());
        // Two waves are sent before every pirate boat is destroyed, which wins level 10.
        Run(StartClick, NextWave, "wait 1", NextWave, "wait 1");
        foreach (cscr_AIUnit ai in Object.FindObjectsOfType<cscr_AIUnit>()) ai.CurrentHealth = 0;
        Run("wait 6");
        Assert.Equal(10, cs_StatManager.Instance.GetStatValue("LastLevelCompleted", typeof(int)));
        // The stored fleet composition matches the one computed from the chosen ships.
        Assert.Equal(FleetComposition.CheckFleetComposition(cscr_Armory.Instance.ChosenUnits), cs_StatManager.Instance.GetStatValue("fleetComposition", typeof(FleetComposition.FleetComp)));
        Assert.True(new MISSION_10_COMPLETE().CheckUnlockStatus());
        Assert.Equal(10, cscr_SaveManager.GetLastLevel());
        // The stats outlive the test; a later achievement check must not find this one.
        cs_StatManager.Instance.InvokeStatUpdate("LastLevelCompleted", 0, typeof(int));
    }

    [Theory]
    [InlineData(1, DayMode.LIGHT)]
    [InlineData(8, DayMode.DUSK)]
    [InlineData(15, DayMode.NIGHT)]
    public void DayDuskAndNightLightTheLevel(int level, DayMode mode)
    {
        Open(level, deploy: true);
        bool night = mode == DayMode.NIGHT;
        Assert.Equal(mode, cscr_Armory.Instance.dayMode);
        // At night the camera's light replaces the sun and the harbour light is on. At dusk and
        // night the yellow ship lights are on as well.
        Assert.Equal(night, Camera.main.GetComponent<Light>().enabled);
        Assert.Equal(!night, GameObject.Find("Sun").GetComponent<Light>().enabled);
        Assert.Equal(night, GameObject.Find("Harbour Light").GetComponent<Light>().enabled);
        // Only dusk sets the night water material. For the other modes the expected null is what
        // ?. gives when no shared material is set.
        Assert.Equal(mode == DayMode.DUSK ? "Night Water" : null, GameObject.Find("Water").GetComponent<Renderer>().sharedMaterial?.name);
        Assert.Equal(mode == DayMode.LIGHT ? cscr_OptionsStatic.col_day : mode == DayMode.DUSK ? cscr_OptionsStatic.col_dusk : Color.black, RenderSettings.ambientLight);
        if (night) Assert.True(RenderSettings.fog);
        Assert.Equal(mode != DayMode.LIGHT, Objective.transform.Find("Models/Lights/Lights Yellow").GetComponent<Light>().enabled);
        Assert.Equal(mode != DayMode.LIGHT, cscr_Armory.Instance.ChosenUnits[0].transform.Find("Models/Lights/Lights Yellow").GetComponent<Light>().enabled);
    }

    /// <summary>Brings the application back at its next Update, that frame's time having passed while it was away.</summary>
    public class ApplicationResume : MonoBehaviour
    {
        /// <summary>
        /// On its first Update it sends OnApplicationPause(false) to this object and its parents,
        /// then removes itself, so the resume is sent once.
        /// </summary>
        void Update() { SendMessageUpwards("OnApplicationPause", false); Destroy(this); }
    }

    // The cursor's animation runs on a real-time timer and moves on only when its frame is read.
    [Fact]
    public void TheCursorAnimationCountsOnlyRunningTimeAndShortensTheFrameAfterAnOverrun()
    {
        Engine.Reset();
        // Four frames of 0.1 s each.
        cscr_GUIAnimationFrame[] frames = Enumerable.Range(0, 4).Select(i => new cscr_GUIAnimationFrame(new Texture2D(), 0.1f)).ToArray();
        var cursor = new cscr_AnimatedGUIElement(true, true, frames);
        cscr_Timer timer = Find<cscr_RealtimeTimer>();
        // A full second passes before the animation begins, and it must not count toward the
        // frames.
        Engine.Step(1);
        cursor.BeginAnimation();
        Engine.Step(0.05f);
        Assert.Same(frames[0], cursor.CurrentFrame);
        // Two frame times and a half: the third frame shows for the half that is left.
        Engine.Step(0.2f);
        Assert.Same(frames[2], cursor.CurrentFrame);
        Engine.Step(0.06f);
        // Frame 2 had 0.05 s left, so 0.06 s more moves on to frame 3 at 0.31 s.
        Assert.Same(frames[3], cursor.CurrentFrame);

        cursor.StopAnimation();
        // The stopped timer's time must not move after the resume message and 3 more seconds.
        float stoppedAt = timer.Time;
        timer.gameObject.AddComponent<ApplicationResume>();
        Engine.Step(3);
        Assert.Equal(stoppedAt, timer.Time);
    }

    static cscr_TextureAnimator TextureAnimator(Texture2D[] images, bool loop)
    {
        var animator = new GameObject("Animated").AddComponent<cscr_TextureAnimator>();
        animator.Loop = loop;
        // A material without a shader is enough to hold the main texture that the animator sets.
        animator.AnimatedMaterial = new Material((Shader)null);
        animator.AnimationFrames = images.Select(image => new cscr_AnimationFrame(image, 0.1f)).ToArray();
        return animator;
    }

    [Fact]
    public void TextureAnimationsSkipOverrunFramesThenWrapOrStopAndReleaseTheirTimers()
    {
        Engine.Reset();
        Texture2D[] images = Enumerable.Range(0, 4).Select(i => new Texture2D { name = "Frame " + i }).ToArray();
        cscr_TextureAnimator looping = null, once = null;
        Engine.Build(() =>
        {
            looping = TextureAnimator(images, true);
            once = TextureAnimator(images, false);
        });
        // 0.25 s in, frame 2 with half a frame time left; at 0.31 s, frame 3; at 0.41 s, past the last frame.
        Engine.Step(0.02f);
        Engine.Step(0.23f);
        Engine.Step(0.06f);
        Assert.Equal(new[] { "Frame 3", "Frame 3" }, new[] { looping.AnimatedMaterial.mainTexture.name, once.AnimatedMaterial.mainTexture.name });
        // At 0.41 s the looping animator wraps to frame 0, while the other keeps its last frame.
        Engine.Step(0.1f);
        Assert.Equal(new[] { "Frame 0", "Frame 3" }, new[] { looping.AnimatedMaterial.mainTexture.name, once.AnimatedMaterial.mainTexture.name });
        // Only the looping animator's timer still runs. The expected order follows the order in
        // which the animators were built.
        Assert.Equal(new[] { true, false }, Object.FindObjectsOfType<cscr_Timer>().Select(t => t.IsRunning));

        Object.Destroy(looping.gameObject);
        Object.Destroy(once.gameObject);
        Engine.Step(0.02f);
        // One step after the animators are destroyed, no timers remain.
        Assert.Empty(Object.FindObjectsOfType<cscr_Timer>());
    }
}
