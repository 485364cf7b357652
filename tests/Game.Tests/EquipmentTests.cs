using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The equipment jobs in a mission, through the HUD's buttons and clicks in the world. The shop's
// buttons: Buy 0 Gun, 1 Laser, 2 WaterCannon, 3 EMP, 4 Radar, 5 Searchlight, 6 Propaganda,
// 7 RubberBoat, 8/9/10 Assault/Attack/Rescue Helipad, 11 Seamine, 12 Buoy.
public class EquipmentTests
{
    static cscr_Armory Armory { get { return cscr_Armory.Instance; } }
    static cscr_Mission Mission { get { return cscr_Mission.CurrentMission; } }

    static void Run(params string[] commands)
    {
        foreach (string command in commands) Host.Program.Execute(command);
    }

    /// <summary>Level_N on a fresh engine, through the briefing and the armory buying the given ship types, past the start gate.</summary>
    static cscr_PlayerUnit[] Open(int level, params int[] shipTypes)
    {
        Engine.Reset();
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Host.Program.Setup();
        Engine.LoadLevel("Level_" + level);
        Host.Program.Frames(0.1f);
        Run("click EnterButton");
        foreach (int type in shipTypes) Run("click PlusButton " + type);
        Run("click EnterButton", "click 900 150");
        return Armory.ChosenUnits;
    }

    /// <summary>Pans the camera over a point of the world and clicks there (button 0) or right-clicks (1).</summary>
    static void ClickAt(Vector3 world, int button = 0)
    {
        cscr_CameraContainer.MainCameraContainer.FocusCurrentTarget(false);
        cscr_CameraContainer.MainCameraContainer.transform.position = world;
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Run(FormattableString.Invariant($"{(button == 0 ? "click" : "rclick")} {p.x} {Screen.height - p.y}"));
    }

    static void Buy(int item, Vector3 at)
    {
        Run("click Buy " + item);
        ClickAt(at);
    }

    /// <summary>Selects the ship and orders it to a point.</summary>
    static void Send(cscr_PlayerUnit ship, Vector3 to)
    {
        ClickAt(ship.transform.position);
        ClickAt(to, 1);
    }

    static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.5f) Host.Program.Frames(0.5f);
        return condition();
    }

    /// <summary>A point on the pirates' way to the objective, just before they dock.</summary>
    static readonly Vector3 Ambush = new Vector3(-20, 0, 80);

    static cscr_AIUnit[] Pirates { get { return Object.FindObjectsOfType<cscr_AIUnit>().Where(ai => !ai.IsDestroyed).ToArray(); } }

    /// <summary>A sailing pirate between 25 and range away from the point (not hidden behind a ship close by).</summary>
    static cscr_AIUnit PirateNear(Vector3 point, float range)
    {
        return Pirates.FirstOrDefault(ai => ai.es_state == EnemyState.Attacking && (ai.transform.position - point).magnitude > 25 && (ai.transform.position - point).magnitude < range);
    }

    [Fact]
    public void MeritBuysPlacesUpgradesAndSellsEquipmentOnlyWhereItFitsAndIsPaidFor()
    {
        cscr_PlayerUnit[] ships = Open(11, 0, 0, 1, 1);
        cscr_EquipmentSlot boatSlot = ships[0].es_equipmentslots[0];
        Assert.Equal(100, Armory.Merit);
        Buy(0, ships[0].transform.position);
        Assert.Equal(70, Armory.Merit);
        Assert.Equal("Gun", boatSlot.Equipment.str_equipmentName);

        // A full slot, a light slot for a medium helipad and too little merit refuse it; a right click cancels.
        Buy(0, ships[0].transform.position);
        ClickAt(ships[0].transform.position, 1);
        Buy(8, ships[1].transform.position);
        ClickAt(ships[1].transform.position, 1);
        Assert.Equal(70, Armory.Merit);
        Assert.Null(ships[1].es_equipmentslots[0].Equipment);

        ClickAt(ships[0].transform.position);
        Run("click Upgrade 0");
        Assert.Equal(30, Armory.Merit);
        Assert.Equal("Gun Mk2", boatSlot.Equipment.str_equipmentName);
        Assert.Null(boatSlot.Equipment.eqt_upgradesTo);
        Buy(1, ships[2].transform.position);
        ClickAt(ships[2].transform.position, 1);
        Assert.All(ships[2].es_equipmentslots, slot => Assert.Null(slot.Equipment));

        ClickAt(ships[0].transform.position);
        Run("click Sell 0", "wait 0.1");
        Assert.Equal(30 + 42, Armory.Merit);
        Assert.Null(boatSlot.Equipment);
        Assert.Empty(Object.FindObjectsOfType<cscr_Turret>());
    }

    // The gun, and the laser turret in its Laser, Water and EMP modes, on a patrol boat sent into the pirates' way.
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void TurretsPickLockAndFireAtPiratesAndSinkThemLeavingAWreck(int turret)
    {
        cscr_PlayerUnit ship = Open(11, 0, 0, 1, 1)[0];
        Armory.Merit = 500;
        Buy(turret, ship.transform.position);
        var gun = ship.GetComponentInChildren<cscr_Turret_Fire>();
        Send(ship, Ambush);

        cscr_AIUnit pirate = null;
        Assert.True(Until(() => (pirate = PirateNear(ship.transform.position, gun.flt_maxRange - 10)) != null, 60));
        int merit = Armory.Merit;
        // A click on the pirate locks the ship's turrets on it (a click that hits the own ship selects it again).
        for (int i = 0; i < 5 && !gun.targeter.lockedTarget; i++)
            ClickAt(pirate.transform.position);
        Assert.True(gun.targeter.lockedTarget);
        // The firing sound takes the effect volume setting once.
        Assert.True(Until(() => gun.GetComponent<AudioSource>() && Mathf.Approximately(gun.GetComponent<AudioSource>().volume, gun.firingVolume * cscr_OptionsStatic.flt_SFXVolume), 30));
        Assert.True(Until(() => cscr_ObjectCache.Instance.roc_wrecks.Count > 0, 90));
        Assert.True(Armory.Merit > merit);
    }

    [Fact]
    public void AddOnsShowTheRadarBoostTurretsScarePiratesDetonateAndSpeedUpShips()
    {
        cscr_PlayerUnit[] ships = Open(11, 0, 0, 1, 1);
        Armory.Merit = 500;
        Buy(4, ships[0].transform.position);
        Buy(5, ships[2].transform.position);
        Buy(0, ships[2].transform.position);
        Buy(6, ships[3].transform.position);
        Buy(12, ships[1].transform.position + new Vector3(0, 0, 20));

        // Radar: the level's border on the minimap layer.
        GameObject border = GameObject.Find("RadarNorth");
        Assert.Equal(Host.EquipmentPrefabs.MinimapLayer, border.layer);
        // Searchlight: the ship's turrets fire faster and hit harder.
        var light = ships[2].GetComponentInChildren<cscr_Addon_Searchlight>();
        Assert.Same(light, ships[2].enabledAddon);
        Assert.Same(light.bonusSAMultiplier, ships[2].GetComponentInChildren<cscr_Turret_Fire>().se_BonusStatusEffect);
        // Buoy: ships in range go faster.
        Run("wait 0.5");
        Assert.Equal(1.5f, ships[1].GridObject.Mover.MaxSpeedModifier);
        Assert.Equal(1f, ships[3].GridObject.Mover.MaxSpeedModifier);

        // Propaganda: a pirate in range turns back.
        ships[3].GetComponentInChildren<cscr_Addon_Propaganda>().int_chance = 100;
        Send(ships[3], Ambush);
        Assert.True(Until(() => Pirates.Any(ai => ai.es_state == EnemyState.Retreating), 60));

        // Mine: laid under a pirate, it goes off and hurts it.
        cscr_AIUnit pirate = Pirates.First();
        Buy(11, pirate.transform.position);
        Run("wait 0.1");
        Assert.Empty(Object.FindObjectsOfType<cscr_Mine>());
        Assert.True(pirate.CurrentHealth <= pirate.flt_health - 17);
    }

    // Level 9 is won by capturing the pirate leader: rubber boats or assault helicopters board the
    // pirate ships before they reach the objective. Level 8 is won by rescuing every castaway: guns sink
    // the pirates and rescue helicopters pick the castaways up from the wrecks.
    [Theory]
    [InlineData(9, 7, 7, -1)]
    [InlineData(9, -1, -1, 8)]
    [InlineData(8, 0, 0, 10)]
    public void SupportCraftCaptureThePirateLeaderOrRescueAllCastawaysAndWin(int level, int boat0, int boat1, int frigate)
    {
        cscr_PlayerUnit[] ships = Open(level, 0, 0, 1, 1);
        Armory.Merit = 1000;
        int[] buys = { boat0, boat1, frigate, frigate };
        for (int i = 0; i < 4; i++)
            if (buys[i] >= 0)
                Buy(buys[i], ships[i].transform.position);
        if (level == 8)
            foreach (cscr_PlayerUnit ship in ships)
                Buy(0, ship.transform.position);
        foreach (cscr_PlayerUnit ship in ships)
            Send(ship, Ambush + new Vector3(ship.transform.position.x / 4, 0, 0));
        if (level == 8)
            Run("click NextWave", "wait 1", "click NextWave");

        int wrecks = 0;
        Assert.True(Until(() => { wrecks = Math.Max(wrecks, cscr_ObjectCache.Instance.roc_wrecks.Count); return Mission.MissionState == MissionState.VICTORIOUS; }, 200));
        if (level == 8)
            Assert.True(wrecks > 0);
    }

    sealed class Hold : IAssaulter
    {
        public AssaultType Type { get { return AssaultType.Helicopter; } }
        public IEnumerator TakePirates(cscr_Pirate[] pirates) { yield break; }
    }

    [Fact]
    public void ASmallShipAssaultTakesNoMoreCaptivesThanTheHoldHasRoomFor()
    {
        Open(11, 0, 0, 1, 1);
        Run("click NextWave", "wait 1");
        cscr_AIUnit boat = Pirates.First();
        cscr_AssaultComponent assault = null;
        Engine.Build(() =>
        {
            assault = new GameObject("Assault").AddComponent<cscr_AssaultComponent>();
            assault.animations = new Animation[0];
            assault.trf_pt2_LiftedPiratesSmall = new Transform[0];
        });
        assault.ias_assaulter = new Hold();
        // Two of its three places are taken.
        assault.int_currentPiratesAboard = 2;
        assault.StartCoroutine(assault.AssaultSmallShip(boat));
        Run("wait 3");
        Assert.Equal(3, assault.int_currentPiratesAboard);
        Assert.Equal(2, boat.RemainingPirates);
    }

    [Fact]
    public void TheMinimapShowsWhileARadarExists()
    {
        cscr_PlayerUnit[] ships = Open(11, 0, 0, 1, 1);
        Assert.False(cscr_MinimapCamSync.instance.gameObject.activeSelf);
        Buy(4, ships[0].transform.position);
        Assert.True(cscr_MinimapCamSync.instance.gameObject.activeSelf);
        // The ships, the pirates' among them, show as markers on the minimap's layer.
        Run("click NextWave", "wait 1");
        Assert.All(Pirates.Concat<Component>(ships), ship => Assert.Equal(Host.EquipmentPrefabs.MinimapLayer, ship.GetComponent<cscr_RadarObject>().radarmodel.layer));
        ClickAt(ships[0].transform.position);
        Run("click Sell 0", "wait 0.1");
        Assert.False(cscr_MinimapCamSync.instance.gameObject.activeSelf);
    }

    [Fact]
    public void ARubberBoatFreesTheBoardedObjective()
    {
        // On level 13 the objective starts with pirates aboard.
        cscr_PlayerUnit ship = Open(13, 0, 0, 1, 1)[0];
        cscr_CivilianUnit objective = Mission.arr_objectives[0];
        Assert.True(objective.RemainingPirates > 0);
        Buy(7, ship.transform.position);
        Send(ship, objective.transform.position + new Vector3(-30, 0, -30));
        Assert.True(Until(() => objective.RemainingPirates == 0, 90));
    }

    static T Template<T>(string name) where T : Component
    {
        return Engine.Prefab(() => new GameObject(name).AddComponent<T>().gameObject).GetComponent<T>();
    }

    [Fact]
    public void AFullSlotTakesTheNewEquipmentAndReturnsTheOldOne()
    {
        Engine.Reset();
        cscr_EquipmentSlot slot = null;
        Engine.Build(() => slot = new GameObject("Slot").AddComponent<cscr_EquipmentSlot>());
        Assert.Null(slot.SetEquipment(Template<cscr_Turret>("Gun"), null, false));
        cscr_Equipment gun = slot.Equipment;
        Assert.Same(gun, slot.SetEquipment(Template<cscr_Turret>("Laser"), null, false));
        Assert.Equal("Laser(Clone)", slot.Equipment.name);
        Engine.Step(0.02f);
        Assert.False(gun);
    }

    [Fact]
    public void AnEmpPulseBlastsOnItsFirstFrameAndThenOncePerRechargeTime()
    {
        Engine.Reset();
        cscr_Flags.Paused = false;
        Engine.Build(() => new GameObject("Pulse").AddComponent<cscr_Projectile_EMP>().dtn_travelExplosion = Template<Detonator>("Heatwave"));
        Func<int> blasts = () => Object.FindObjectsOfType<Detonator>().Length;
        Host.Program.Frames(0.4f);
        Assert.Equal(1, blasts());
        Host.Program.Frames(0.2f);
        Assert.Equal(2, blasts());
    }

    [Fact]
    public void ARotorStoppedWhileSpinningUpSlowsDownFromItsSpeed()
    {
        Engine.Reset();
        cscr_Flags.Paused = false;
        cscr_Motor rotor = null;
        Engine.Build(() => rotor = new GameObject("Rotor").AddComponent<cscr_Motor>());
        rotor.vct3_maxAngularVelocity = new Vector3(0, 360, 0);
        rotor.StartIt();
        Host.Program.Frames(0.5f);
        float before = rotor.transform.eulerAngles.y;
        Host.Program.Frames(0.02f);
        float spinning = rotor.transform.eulerAngles.y - before;
        rotor.StartCoroutine(rotor.Stop());
        before = rotor.transform.eulerAngles.y;
        Host.Program.Frames(0.02f);
        Assert.InRange(rotor.transform.eulerAngles.y - before, 0, spinning);
    }

    // Without an angle of sight the ring is whole, at the maximum range, whatever the minimum range.
    [Fact]
    public void AFullRangeRingWithAMinimumRangeIsOneCircleAtTheMaximumRange()
    {
        Vector3[] ring = cscr_RangeIndicator.CalculateIndicatorStatic(0, 10, 50);
        Assert.All(ring.Skip(1).Take(ring.Length - 2), point => Assert.InRange(new Vector2(point.x, point.z).magnitude, 49.9f, 50.1f));
    }

    [Fact]
    public void TheCraftThatLosesTheRaceForTheBoardedObjectiveLetsItGo()
    {
        cscr_PlayerUnit[] ships = Open(13, 0, 0, 1, 1);
        cscr_CivilianUnit objective = Mission.arr_objectives[0];
        Armory.Merit = 1000;
        Buy(7, ships[0].transform.position);
        Buy(7, ships[1].transform.position);
        Buy(8, ships[2].transform.position);
        foreach (cscr_PlayerUnit ship in ships)
            Send(ship, Ambush + new Vector3(ship.transform.position.x / 4, 0, 0));
        Assert.True(Until(() => objective.RemainingPirates == 0, 90));
        // The boats and the assault helicopter all set out for it; the late ones drop their claim, so it
        // is taken on again when pirates board it once more.
        Assert.True(Until(() => !objective.AssaultTargeting && !objective.RubberboatTargeting, 30));
    }
}
