// The host's mission scenes (Level_1 .. Level_20) and their prefabs, built in code in their plainest working
// form: the objects, names, tags, layers and fields that the scripts look up or bind, no art. All twenty levels
// share one layout; a level differs only by its number (the armory reads it from the scene name) and the few
// values of its row in the tables below. GUI buttons are named after the message they send (`click NAME`).
// Each prefab has its own builder method, so later issues can add to it (equipment on the ship types).
using System;
using System.Linq;
using UnityEngine;
using static Host.MenuScenes;

namespace Host
{
    public static class MissionScenes
    {
        // The layers the scripts test.
        private const int WaterLayer = 4, ShipLayer = 8, PirateLayer = 14, TargetLayer = 18;

        // The win and lose condition of the objective, per row; level 1 takes row 0, levels 2..20 rows
        // 1..9 in turn.
        private static readonly WinCondition[] Wins = {
            WinCondition.Tutorial, WinCondition.Survive, WinCondition.ProtectTarget, WinCondition.SurviveTimer,
            WinCondition.Survive, WinCondition.NoFleeingPirates, WinCondition.KillFleeingMotherShips,
            WinCondition.RescueAllDrownlings, WinCondition.CapturePirateLeader, WinCondition.Survive };
        private static readonly LoseCondition[] Loses = {
            LoseCondition.Captured, LoseCondition.Captured, LoseCondition.Boarded, LoseCondition.None,
            LoseCondition.InRange, LoseCondition.EnemyRetreated, LoseCondition.MotherShipRetreated,
            LoseCondition.Captured, LoseCondition.RetreatedOrCaptured, LoseCondition.TargetRetreated };

        /// <summary>The tutorial level, whose fleet is preset and armed with a gun a ship, so it skips the armory.</summary>
        public const int PresetFleetLevel = 1;

        /// <summary>The ship types the armory sells, in its four slots; the fourth stays empty.</summary>
        public static cscr_PlayerUnit[] ShipTypes { get; private set; }

        private static cscr_Pirate s_Pirate;
        private static cscr_AIUnit s_Drone;
        private static cscr_Wreck s_Wreck;
        private static cscr_Waypoint s_Waypoint;
        private static XLabel s_ObjectiveLabel;
        private static cscr_TutorialPopup s_Popup;
        private static GameObject[] s_Stages;

        public static void Register()
        {
            Resource("Interface/IngameMenu", IngameMenu);
            Resource("Interface/selectionManager", SelectionManager);
            // The options screen is the menu's one.
            Resource("Interface/OptionsMenu", () => MenuScenes.BuildOptions().gameObject);
            Resource("Interface/EndingScreenMission", EndingScreen);
            Resource("Interface/StartLevel", StartLevel);
            Resource("Misc/PirateShips", () => new GameObject("PirateShips"));
            Resource("Pirate/Pirates/PirateLeaderIcon", () => Child("PirateLeaderIcon", null, Vector3.zero).AddComponent<MeshRenderer>().gameObject);

            s_Waypoint = Engine.Prefab(() => Child("Waypoint", null, Vector3.zero).AddComponent<MeshRenderer>().gameObject).AddComponent<cscr_Waypoint>();
            s_ObjectiveLabel = Engine.Prefab(() => Gui<XLabel>(null, "Objective", 0, 0, 500, 30).gameObject).GetComponent<XLabel>();
            s_Popup = Engine.Prefab(Popup).GetComponent<cscr_TutorialPopup>();
            s_Stages = new[] { Engine.Prefab(() => Child("Stage 1", null, Vector3.up)), Engine.Prefab(() => Child("Stage 2", null, Vector3.up)) };
            s_Pirate = Engine.Prefab(Pirate).GetComponent<cscr_Pirate>();
            s_Wreck = Engine.Prefab(Wreck).GetComponent<cscr_Wreck>();
            s_Drone = Engine.Prefab(() => PirateShip("Drone", null, Vector3.zero).gameObject).GetComponent<cscr_AIUnit>();
            ShipTypes = new[]
            {
                Engine.Prefab(() => PlayerShip("Patrol Boat", 2, 1, 14f).gameObject).GetComponent<cscr_PlayerUnit>(),
                Engine.Prefab(() => PlayerShip("Frigate", 3, 2, 10f).gameObject).GetComponent<cscr_PlayerUnit>(),
                Engine.Prefab(() => PlayerShip("Destroyer", 5, 3, 8f).gameObject).GetComponent<cscr_PlayerUnit>(),
                null
            };

            for (int n = 1; n <= 20; n++)
            {
                int level = n;
                Engine.RegisterScene("Level_" + n, n, () => Level(level));
            }
            EquipmentPrefabs.Register();
        }

        private static WinCondition WinOf(int level) { return Wins[Row(level)]; }
        private static LoseCondition LoseOf(int level) { return Loses[Row(level)]; }
        // Levels 1-7 by day, 8-14 at dusk, 15-20 at night.
        private static DayMode DayOf(int level) { return (DayMode)((level - 1) / 7); }
        private static int Row(int level) { return level == 1 ? 0 : 1 + (level - 2) % 9; }

        // ---- the level ----

        private static void Level(int level)
        {
            Managers();
            new GameObject("ObjectCache").AddComponent<cscr_ObjectCache>();
            new GameObject("IngameInterface").AddComponent<cscr_IngameInterface>();
            GameObject water = Child("Water", null, new Vector3(0, -0.5f, 0), new Vector3(800, 1, 800));
            water.layer = WaterLayer;
            water.AddComponent<Collider>();
            water.AddComponent<Water>();
            CameraRig(water.AddComponent<MeshRenderer>());
            new GameObject("Sun").AddComponent<Light>().type = LightType.Directional;
            foreach (string corner in new[] { "NE", "NW", "SE", "SW" })
                Child("Buoy " + corner, null, new Vector3(corner[1] == 'E' ? 300 : -300, 0, corner[0] == 'N' ? 300 : -300));
            GameObject spawns = Child("Player Spawns", null, new Vector3(0, 0, -130));
            spawns.tag = "Player";
            Children("Spawn", spawns.transform, 8, i => new Vector3(i * 24 - 84, 0, 0));

            var mission = new GameObject("Mission").AddComponent<cscr_Mission>();
            mission.str_missionName = "Mission " + level;
            mission.timeBeforeFirstWave = 10;
            mission.WaveSpawnSound = Clip("Wave Spawn");
            Armory(level);
            // After the mission, whose Start sets the water borders that the path manager's Start reads.
            Child("PathManager", null, Vector3.zero, new Vector3(640, 1, 640)).AddComponent<MeshRenderer>().gameObject.AddComponent<cscr_PathManager>();
            new GameObject("Flags").AddComponent<cscr_Flags>();
            var cursor = new GameObject("CursorManager").AddComponent<cscr_CursorManager>();
            cursor.txt2D_cursorFrames = new[] { Tex("Cursor 1"), Tex("Cursor 2") };
            cursor.txt2D_cursorCrossImage = Tex("Cursor Cross");

            mission.arr_objectives = new[] { Objective(level) };
            mission.strarr_objectives = new[] { "Win: " + WinOf(level), "Lose: " + LoseOf(level) };
            Waves(level, mission);
            Briefing(level);
            if (level <= 4)
                Tutorial(level);
        }

        /// <summary>The RTSCamera rig: the camera container and input manager, and the Main Camera as its child.</summary>
        private static void CameraRig(Renderer bounds)
        {
            GameObject rig = Child("RTSCamera", null, new Vector3(0, 0, -80));
            var container = rig.AddComponent<cscr_CameraContainer>();
            MenuScenes.Bind(container, "bounds", bounds);
            container.LocalTopPosition = new Vector3(0, 260, -200);
            container.LocalBotPosition = new Vector3(0, 60, -50);
            var input = rig.AddComponent<cscr_InputManager>();
            input.cameraContainer = container;
            // The rect of the HUD's bottom panel, which counts as GUI; it draws nothing itself.
            input.xbox_bottomgui = Gui<XBox>(rig.transform, "BottomGUI", -512, -145, 1024, 145);
            input.xbox_bottomgui.hAnchor = HAnchor.Middle;
            input.xbox_bottomgui.vAnchor = VAnchor.Bottom;
            input.xbox_bottomgui.scaleMode = 0;
            input.xbox_bottomgui.enabled = false;

            GameObject main = Child("Main Camera", rig.transform, Vector3.zero);
            main.tag = "MainCamera";
            container.camera = main.AddComponent<Camera>();
            container.camera.farClipPlane = 2000;
            main.AddComponent<Light>().enabled = false;
            main.AddComponent<BlurEffect>().enabled = false;
            main.AddComponent<AudioListener>();
        }

        private static void Armory(int level)
        {
            var armory = new GameObject("Armory").AddComponent<cscr_Armory>();
            armory.int_turretPoints = 10;
            armory.arr_playerUnits = ShipTypes.ToArray();
            armory.arr_preChosenUnits = level == PresetFleetLevel ? new[] { ShipTypes[0], ShipTypes[1] } : new cscr_PlayerUnit[0];
            EquipmentPrefabs.Equip(armory);
            armory.arr_preChosenEquipment = level == PresetFleetLevel ? new[] { armory.arr_equipment[0], armory.arr_equipment[0] } : new cscr_Equipment[0];
            armory.dayMode = DayOf(level);
            armory.mat_nightLightWater = new Material((Shader)null) { name = "Night Water" };
            var lamp = Child("Harbour Light", null, new Vector3(0, 10, -140)).AddComponent<Light>();
            lamp.enabled = false;
            armory.lights = new[] { lamp };
            ArmoryGUI(Child("Armory Window", armory.transform, Vector3.zero).transform);
        }

        /// <summary>
        /// The fleet armory panel: per ship type a picture, name, description, slot count, counter and
        /// PlusButton/MinusButton (named "PlusButton 0" ...), then the points counter, EnterButton and
        /// PostponeButton.
        /// </summary>
        private static void ArmoryGUI(Transform window)
        {
            XBox panel = Gui<XBox>(window, "Armory", 112, 60, 800, 560, "Armory");
            var gui = panel.gameObject.AddComponent<cscr_ArmoryGUI>();
            gui.str_levelselect = "Map";
            gui.xlabel_counter = Gui<XLabel>(panel.transform, "Points", 20, 20, 200, 30);
            gui.xlabel_unitcounters = new XLabel[4];
            gui.xbutton_plusbuttons = new XButton[4];
            gui.xbutton_minusbuttons = new XButton[4];
            gui.xbox_ActivePictureShips = new XBox[4];
            gui.xbox_InactivePictureShips = new XBox[4];
            gui.xlabel_NameDescriptions = new XLabel[4];
            gui.xlabel_Descriptions = new XLabel[4];
            gui.xlabel_TurretSlots = new XLabel[4];
            for (int i = 0; i < 4; i++)
            {
                cscr_PlayerUnit ship = ShipTypes[i];
                string n = i.ToString();
                float y = 60 + 110 * i;
                gui.xbox_ActivePictureShips[i] = Gui<XBox>(panel.transform, "Ship " + n, 20, y, 100, 100);
                gui.xbox_ActivePictureShips[i].Image = ship ? ship.tex_icon : null;
                gui.xbox_InactivePictureShips[i] = Gui<XBox>(panel.transform, "No Ship " + n, 20, y, 100, 100, "-");
                gui.xlabel_NameDescriptions[i] = Gui<XLabel>(panel.transform, "Name " + n, 130, y, 200, 30, ship ? ship.str_unitName : "");
                gui.xlabel_Descriptions[i] = Gui<XLabel>(panel.transform, "Description " + n, 130, y + 35, 400, 30, ship ? "Costs " + ship.int_turretPointsCost + " points" : "");
                gui.xlabel_TurretSlots[i] = Gui<XLabel>(panel.transform, "Slots " + n, 130, y + 70, 200, 30, ship ? ship.es_equipmentslots.Length + " slots" : "");
                gui.xbutton_minusbuttons[i] = Button(panel.transform, "MinusButton " + n, "MinusButton", n, 560, y + 30, 40);
                gui.xlabel_unitcounters[i] = Gui<XLabel>(panel.transform, "Count " + n, 610, y + 30, 40, 40);
                gui.xbutton_plusbuttons[i] = Button(panel.transform, "PlusButton " + n, "PlusButton", n, 660, y + 30, 40);
            }
            Button(panel.transform, "EnterButton", "EnterButton", null, 560, 500, 200);
            Button(panel.transform, "PostponeButton", "PostponeButton", null, 40, 500, 200);
        }

        /// <summary>The briefing lists the mission's objectives; EnterButton opens the armory, PostponeButton the map.</summary>
        private static void Briefing(int level)
        {
            var briefing = new GameObject("Briefing").AddComponent<cscr_BriefingGUI>();
            briefing.str_levelSelect = "Map";
            briefing.briefingSound = Clip("Briefing");
            briefing.xlbl_missionInfoPrefab = s_ObjectiveLabel;
            briefing.vct3_objectivePos = new Vector3(50, 80, -1);
            briefing.xbox_guiContainer = Gui<XBox>(briefing.transform, "Briefing Panel", 212, 80, 600, 600, "Mission " + level);
            Button(briefing.xbox_guiContainer.transform, "EnterButton", "EnterButton", null, 340, 520);
            Button(briefing.xbox_guiContainer.transform, "PostponeButton", "PostponeButton", null, 60, 520);
        }

        /// <summary>Levels 1-4: the tutorial popups and a paged help dialog (clicks on it do not start the level).</summary>
        private static void Tutorial(int level)
        {
            var tutorial = new GameObject("Tutorial").AddComponent<cscr_TutorialManager>();
            tutorial.prefab_popup = s_Popup.gameObject;
            tutorial.t2d_texture = Enumerable.Range(1, 7).Select(i => (Texture2D)Tex("Tutorial " + level + "." + i)).ToArray();

            var help = new GameObject("HelpDialog").AddComponent<cscr_HelpDialog>();
            XBox box = Gui<XBox>(help.transform, "Help", 20, 20, 300, 200);
            help.xlbl_text = Gui<XLabel>(box.transform, "Help Text", 10, 10, 280, 120);
            help.xbtn_previous = Button(box.transform, "PreviousButton", "PreviousButton", null, 10, 150, 90);
            help.xbtn_next = Button(box.transform, "NextButton", "NextButton", null, 105, 150, 90);
            Button(box.transform, "CloseButton", "CloseButton", null, 200, 150, 90);
            MenuScenes.Bind(help, "arr_messages", new[] { "Select a ship with a click.", "Right-click the water to send it there.", "Protect the target from the pirates." });
        }

        // ---- the objective and the pirates ----

        /// <summary>
        /// The objective: a civilian ship tagged Target on the targets layer with its path, dock points,
        /// pirate seats, SOS effect, C4 countdown and build-up stages.
        /// </summary>
        private static cscr_CivilianUnit Objective(int level)
        {
            GameObject go = Child("Objective Ship", null, new Vector3(0, 0, 40), new Vector3(10, 6, 30));
            go.tag = "Target";
            go.layer = TargetLayer;
            var civ = go.AddComponent<cscr_CivilianUnit>();
            Grid(go, cscr_GridObject.GridType.Civilian, 2, 6);
            Mover(go, 2);
            go.AddComponent<Collider>();
            Ship(go);
            civ.str_unitName = "Cruise Ship";
            civ.winCondition = WinOf(level);
            civ.loseCondition = LoseOf(level);
            civ.int_maxPirates = 8;
            civ.flt_noPiratesTime = 10;
            civ.int_amountPiratesOnBoard = civ.winCondition == WinCondition.SurviveTimer ? 4 : 0;
            civ.DetectionRadius = new cscr_GridObjectRadius(6);
            civ.pir_pirates = new[] { s_Pirate };
            civ.stagesOfTarget = s_Stages;
            civ.ac_horn = Clip("Horn");
            civ.gobj_dockPoints = Children("Dock", go.transform, 3, i => new Vector3(i % 2 == 0 ? -0.7f : 0.7f, 0, 0.3f * (i - 1)));
            // The rubber boat finds the ship two levels above the dock point it is parked on.
            civ.gobj_rescueDockPoints = Children("Rescue Dock", Child("Rescue Docks", go.transform, Vector3.zero).transform, 2, i => new Vector3(i == 0 ? -0.7f : 0.7f, 0, -0.4f));
            civ.trf_pirateSpawns = Children("Pirate Seat", go.transform, 4, i => new Vector3(0, 0.6f, 0.2f * (i - 2))).Select(g => g.transform).ToArray();
            civ.ps_SOS = Child("SOS", go.transform, Vector3.up).AddComponent<ParticleSystem>();
            MenuScenes.Bind(civ, "as_noPiratesTick", Child("C4 Tick", go.transform, Vector3.zero).AddComponent<AudioSource>());
            GameObject c4 = Child("C4Container", go.transform, Vector3.up);
            c4.AddComponent<cscr_Billboard>();
            Child("Progress", Child("C4", c4.transform, Vector3.zero).transform, Vector3.zero).AddComponent<MeshRenderer>().gameObject.AddComponent<cscr_ProgressCircular>();

            var path = new GameObject("Objective Path").AddComponent<cscr_ObjectivepathRenderer>();
            Children("Waypoint", path.transform, 2, i => new Vector3(-100 - 120 * i, 0, 40));
            civ.gobj_objectivePath = path;
            return civ;
        }

        /// <summary>
        /// The waves, children of the mission: "Wave 1" (two ships) and "Wave 2" (one) from the north box,
        /// and the retreat wave, whose box in the east is where fleeing pirates escape to. Where the
        /// objective counts fleeing ships, wave 1 flees at once and ships do not wait for the first wave.
        /// From level 16 on, wave 2 wanders to a random point before it goes for the objective. Levels 12,
        /// 16 and 20 also hide a ship in the west box ("Wave Hidden"), which flees once a player's ship
        /// comes within its detection radius.
        /// </summary>
        private static void Waves(int level, cscr_Mission mission)
        {
            // Centred on grid cells, so the footprint's edge cells, where boats stop, lie inside it.
            cscr_SpawnBox north = SpawnBox("SpawnBox North", new Vector3(2.5f, 0, 272.5f));
            cscr_SpawnBox east = SpawnBox("SpawnBox East", new Vector3(272.5f, 0, 2.5f));
            WinCondition win = WinOf(level);
            bool fleeing = win == WinCondition.NoFleeingPirates || win == WinCondition.KillFleeingMotherShips;
            mission.bool_holdMovementUntilFirstWave = !fleeing;
            cscr_AIUnit lead = Wave(mission, "Wave 1", fleeing ? WaveType.InstantFleeing : WaveType.Normal, north, 30, 2).units[0];
            Wave(mission, "Wave 2", WaveType.Normal, north, 30, 1).bool_goToRandomPos = level >= 16;
            Wave(mission, "Wave Retreat", WaveType.Retreat, east, 0, 0);
            if (level % 4 == 0 && level > 10)
                Wave(mission, "Wave Hidden", WaveType.InstantMoveWhenSeenByPlayerShip, SpawnBox("SpawnBox West", new Vector3(-272.5f, 0, 2.5f)), 0, 1);
            if (win == WinCondition.KillFleeingMotherShips)
            {
                lead.bool_isMotherShip = true;
                lead.int_spawnrate = 20;
                lead.units = new[] { s_Drone };
            }
            lead.bool_hasPirateLeaderOnBoard = win == WinCondition.CapturePirateLeader;
        }

        /// <summary>A wave with its ships, named "Pirate Ship 1.0" ... after the wave's last character.</summary>
        private static cscr_Wave Wave(cscr_Mission mission, string name, WaveType type, cscr_SpawnBox box, int time, int ships)
        {
            var wave = Child(name, mission.transform, Vector3.zero).AddComponent<cscr_Wave>();
            wave.waveType = type;
            wave.spawnBoxes = new[] { box };
            wave.timeToComplete = time;
            wave.units = Enumerable.Range(0, ships).Select(i => PirateShip("Pirate Ship " + name.Last() + "." + i, wave.transform, box.transform.position)).ToArray();
            return wave;
        }

        private static cscr_SpawnBox SpawnBox(string name, Vector3 position)
        {
            GameObject go = Child(name, null, position);
            Grid(go, cscr_GridObject.GridType.SpawnBox, 9, 9);
            return go.AddComponent<cscr_SpawnBox>();
        }

        /// <summary>
        /// A pirate ship on the pirates layer: its health bar with the crew count, the PirateSpawn seats
        /// of its crew, fire and smoke, and the wreck it leaves.
        /// </summary>
        private static cscr_AIUnit PirateShip(string name, Transform parent, Vector3 position)
        {
            GameObject go = Child(name, parent, position, new Vector3(4, 3, 10));
            go.layer = PirateLayer;
            var ai = go.AddComponent<cscr_AIUnit>();
            Grid(go, cscr_GridObject.GridType.Pirate, 1, 2);
            Mover(go, 20).useExactMovement = true;
            go.AddComponent<Collider>();
            Ship(go);
            ai.str_unitName = "Pirate Ship";
            ai.wrk_wreck = s_Wreck;
            ai.pir_pirates = new[] { s_Pirate, s_Pirate, s_Pirate };
            ai.ac_dieSound = Clip("Explosion");
            RadarMarker(go, Color.red);
            GameObject bar = Child("Healthbar", go.transform, new Vector3(0, 2, 0));
            bar.AddComponent<MeshRenderer>().materials = new[] { new Material((Shader)null), new Material((Shader)null) { name = "Health" } };
            Child("Pirates Left", bar.transform, Vector3.zero).AddComponent<TextMesh>();
            GameObject seats = Child("PirateSpawn", go.transform, new Vector3(0, 0.6f, 0));
            seats.tag = "PirateSpawn";
            Children("Seat", seats.transform, 3, i => new Vector3(0, 0, 0.3f * (i - 1)));
            var fire = Child("Conflagration", go.transform, Vector3.up).AddComponent<cscr_Conflagration>();
            Child("DarkSmoke", fire.transform, Vector3.zero).AddComponent<ParticleSystem>();
            Child("Fire", fire.transform, Vector3.zero).AddComponent<ParticleSystem>();
            return ai;
        }

        private static GameObject Wreck()
        {
            var wreck = new GameObject("Wreck").AddComponent<cscr_Wreck>();
            wreck.pir_castaway = s_Pirate;
            wreck.pir_skins = Enumerable.Range(1, 6).Select(i => new Material((Shader)null) { name = "Pirate Skin " + i }).ToArray();
            Child("Handle", wreck.transform, Vector3.up);
            return wreck.gameObject;
        }

        /// <summary>A crew member: its body (whose material is the skin), the model container and the drowning icon.</summary>
        private static GameObject Pirate()
        {
            var go = new GameObject("Pirate");
            go.AddComponent<Animation>().clip = new AnimationClip { name = "Idle" };
            var pirate = go.AddComponent<cscr_Pirate>();
            GameObject model = Child("Model", go.transform, Vector3.zero);
            pirate.trf_body = Child("Body", model.transform, Vector3.zero).transform;
            pirate.trf_body.gameObject.AddComponent<MeshFilter>();
            pirate.trf_body.gameObject.AddComponent<MeshRenderer>();
            pirate.trf_pickupHandle = Child("PickupHandle", go.transform, Vector3.up).transform;
            pirate.ac_surrenderAnimation = new AnimationClip { name = "Surrender" };
            pirate.ac_surrenderIdleAnimation = new AnimationClip { name = "Surrender Idle" };
            MenuScenes.Bind(pirate, "gobj_modelContainer", model);
            MenuScenes.Bind(pirate, "gobj_drowningIcon", Child("DrowningIcon", go.transform, Vector3.up * 3));
            return go;
        }

        // ---- the player's ships ----

        /// <summary>
        /// A ship type the armory sells, on the ships layer, with its selection ring, waypoint and
        /// empty equipment slots ("Slot 0" ..., Light weight first).
        /// </summary>
        private static cscr_PlayerUnit PlayerShip(string name, int cost, int slots, float speed)
        {
            GameObject go = Child(name, null, Vector3.zero, new Vector3(6, 4, 18));
            go.layer = ShipLayer;
            var ship = go.AddComponent<cscr_PlayerUnit>();
            Grid(go, cscr_GridObject.GridType.Marine, 2, 4);
            cscr_MovingGridObject mover = Mover(go, speed);
            mover.wp_waypoint = s_Waypoint;
            mover.useExactMovement = true;
            go.AddComponent<Collider>();
            Ship(go);
            ship.str_unitName = name;
            ship.int_turretPointsCost = cost;
            ship.tex_icon = Tex(name);
            ship.tex_blueprint = Tex(name + " Blueprint");
            ship.gobj_selectionIndicator = Child("Selection", go.transform, Vector3.zero);
            ship.gobj_selectionIndicator.AddComponent<MeshRenderer>();
            ship.es_equipmentslots = Children("Slot", go.transform, slots, i => new Vector3(0, 0.6f, 0.3f - 0.3f * i))
                .Select((g, i) => { var slot = g.AddComponent<cscr_EquipmentSlot>(); slot.wc_weightClass = (WeightClass)Math.Min(i, 2); return slot; }).ToArray();
            ship.ad_addons = new cscr_Addon[0];
            ship.gobj_addonPositions = new GameObject[0];
            RadarMarker(go, Color.green);
            return ship;
        }

        /// <summary>The ship's marker on the minimap layer, a sphere in the ship's colour.</summary>
        private static void RadarMarker(GameObject go, Color color)
        {
            var marker = go.AddComponent<cscr_RadarObject>();
            marker.color = color;
            marker.size = 20;
        }

        /// <summary>What every ship has: the Handle, the Models/Lights/Lights Yellow lights and a wake.</summary>
        private static void Ship(GameObject go)
        {
            Child("Handle", go.transform, Vector3.up);
            GameObject lights = Child("Lights Yellow", Child("Lights", Child("Models", go.transform, Vector3.zero).transform, Vector3.zero).transform, Vector3.up);
            lights.AddComponent<Light>().type = LightType.Point;
            GameObject wake = Child("Wake", go.transform, new Vector3(0, 0, -0.5f));
            wake.AddComponent<MeshRenderer>();
            wake.AddComponent<cscr_WaveParticles>();
        }

        private static cscr_MovingGridObject Mover(GameObject go, float speed)
        {
            var mover = go.AddComponent<cscr_MovingGridObject>();
            mover.maxMoveSpeed = speed;
            mover.ps_engineSmoke = new ParticleSystem[0];
            return mover;
        }

        private static void Grid(GameObject go, cscr_GridObject.GridType type, float x, float y)
        {
            cscr_GridObject grid = go.GetComponent<cscr_GridObject>() ?? go.AddComponent<cscr_GridObject>();
            grid.Type = type;
            grid.flt_gridX = x;
            grid.flt_gridY = y;
        }

        // ---- the interface prefabs ----

        /// <summary>The start gate: child 0 is the overlay, shown until the first click.</summary>
        private static GameObject StartLevel()
        {
            var go = new GameObject("StartLevel");
            go.AddComponent<cscr_StartLevel>();
            Gui<XBox>(go.transform, "Start Overlay", 312, 300, 400, 60, "Click to start the mission");
            return go;
        }

        /// <summary>The pause menu: child 0 is its panel of buttons, child 1 the background.</summary>
        private static GameObject IngameMenu()
        {
            var menu = new GameObject("IngameMenu").AddComponent<cscr_IngameMenu>();
            XBox panel = Gui<XBox>(menu.transform, "IngameMenu Panel", 412, 150, 200, 340, "Paused");
            string[] buttons = { "ButtonClose", "ButtonRestart", "ButtonExit", "ButtonMainMenu", "ButtonOptions" };
            for (int i = 0; i < buttons.Length; i++)
                Button(panel.transform, buttons[i], buttons[i], null, 20, 40 + 60 * i, 160);
            menu.xbox_background = Gui<XBox>(menu.transform, "IngameMenu Background", 0, 0, 1024, 768);
            menu.xbox_background.transform.localPosition = new Vector3(0, 0, 1);
            menu.xbox_background.enabled = false;
            return menu.gameObject;
        }

        private static GameObject SelectionManager()
        {
            var selection = new GameObject("selectionManager").AddComponent<cscr_SelectionManager>();
            selection.tex_selectionTexture = Tex("Selection");
            selection.lym_commandLayermask = 1 << WaterLayer;
            return selection.gameObject;
        }

        /// <summary>The end window and the pause menu's confirmations, each a dialog with buttons named after their methods.</summary>
        private static GameObject EndingScreen()
        {
            var end = new GameObject("EndingScreenMission").AddComponent<cscr_EndScreen>();
            Transform t = end.transform;
            end.ac_winSound = Clip("Win");
            end.ac_loseSound = Clip("Lose");
            end.xbox_winningscreen = Dialog(t, "Won Dialog", "Mission accomplished!", "ButtonClickNextMission", "ButtonClickRestartMission", "ButtonClickMainMenu");
            end.xbox_losingscreen = Dialog(t, "Lost Dialog", "Mission failed", "ButtonClickRestartMission", "ButtonClickNo", "ButtonClickMainMenu");
            end.xlbl_loseReason = Gui<XLabel>(end.xbox_losingscreen.transform, "Lose Reason", 30, 60, 440, 30);
            end.xbox_restartmission = Dialog(t, "Restart Dialog", "Restart the mission?", "ButtonClickYes", "ButtonClickDisappearWindow");
            end.xbox_exitmenuscreenmap = Dialog(t, "Exit To Map Dialog", "Leave to the map?", "ButtonClickNo", "ButtonClickDisappearWindow");
            end.xbox_exitmenuscreenmainmenu = Dialog(t, "Exit To Menu Dialog", "Leave to the main menu?", "ButtonClickMainMenu", "ButtonClickDisappearWindow");
            end.xbox_newgamescreen = Dialog(t, "New Game Dialog", "Start a new game?", "ButtonClickStartNewGame", "ButtonClickDisappearWindow");
            end.xbox_newordersscreen = Dialog(t, "New Orders Dialog", "New orders", "ButtonClickDisappearWindow");
            end.xbox_exitgame = Dialog(t, "Exit Dialog", "Quit the game?", "ButtonClickExitGame", "ButtonClickDisappearWindow");
            return end.gameObject;
        }

        private static GameObject Popup()
        {
            var go = new GameObject("Tutorial Popup");
            // The tutorial places popups from the top centre with y going up (negative below it).
            XBox box = go.AddComponent<XBox>();
            box.hAnchor = HAnchor.Middle;
            box.vAnchor = VAnchor.Bottom;
            box.scaleMode = 1;
            go.AddComponent<cscr_TutorialPopup>();
            return go;
        }

        // ---- helpers ----

        private static void Resource(string path, Func<GameObject> build)
        {
            Engine.RegisterResource(path, Engine.Prefab(build));
        }

        private static GameObject Child(string name, Transform parent, Vector3 localPosition, Vector3? scale = null)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = localPosition;
            go.transform.localScale = scale ?? Vector3.one;
            return go;
        }

        /// <summary>Children named "name 0", "name 1", ... at the given local positions.</summary>
        private static GameObject[] Children(string name, Transform parent, int count, Func<int, Vector3> position)
        {
            return Enumerable.Range(0, count).Select(i => Child(name + " " + i, parent, position(i))).ToArray();
        }
    }
}
