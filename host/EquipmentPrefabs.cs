// The equipment of the mission scenes, built in code as prefabs in their plainest working form: only the
// objects, names, layers and fields that the scripts look up or bind, no art. The parts that an upgrade
// swaps (a turret's base, head and muzzles, a light's beam, the radar anchor) sit in the model container,
// which stands upright with its local z up as imported models do. Helipads carry their helicopter on the
// child "AnchorPoint"; the boats add-on carries its rubber boat. An upgrade is a prefab of its own, named
// after its level ("Gun upgr 1").
using System;
using System.Linq;
using UnityEngine;
using static Host.MenuScenes;

namespace Host
{
    public static class EquipmentPrefabs
    {
        /// <summary>The layer that only the minimap camera draws.</summary>
        public const int MinimapLayer = 11;

        private static cscr_Equipment[] s_Shop;

        /// <summary>Builds the prefabs and registers the mine and the buoy, which the armory loads from Resources.</summary>
        public static void Register()
        {
            Engine.RegisterResource("Marine/Obstacles/Seamine", Prefab(Mine).gameObject);
            Engine.RegisterResource("Marine/Obstacles/Buoy", Prefab(Buoy).gameObject);
            s_Shop = new[]
            {
                Chain(Gun, 2), Chain(Laser, 2), Prefab(WaterCannon), Prefab(Emp),
                Prefab(Radar), Prefab(Searchlight), Prefab(Propaganda), Prefab(Boats),
                Chain(level => Helipad<cscr_Helicopter_Assault>("Assault", level), 2),
                Chain(level => Helipad<cscr_Helicopter_Attack>("Attack", level), 2),
                Chain(level => Helipad<cscr_Helicopter_Rescue>("Rescue", level), 2)
            };
        }

        /// <summary>
        /// Puts the equipment on sale in the mission's armory (the HUD adds the mine and the buoy) and adds the
        /// minimap camera, which shows only while a radar exists.
        /// </summary>
        public static void Equip(cscr_Armory armory)
        {
            armory.arr_equipment = s_Shop.ToArray();
            var minimap = Part("Minimap Camera", null, new Vector3(0, 400, 0)).AddComponent<Camera>();
            minimap.cullingMask = 1 << MinimapLayer;
            minimap.gameObject.AddComponent<cscr_MinimapCamSync>().gobj_mainCam = Camera.main.gameObject;
        }

        // ---- turrets ----

        /// <summary>The conventional gun: two muzzles firing shells; its upgrade fires faster and harder.</summary>
        private static cscr_Equipment Gun(int level)
        {
            var gun = Equipment<cscr_Turret_Conventional>("Gun", level, 30 + 10 * level, WeightClass.Light, 5, 80 + 10 * level);
            Mount(gun, 2);
            gun.flt_firerate = 180 + 60 * level;
            gun.pt_projectile = Projectile<cscr_Projectile>("Shell", new cscr_StatusEffect(25 + 10 * level, 0, 0, 0, 0));
            gun.ac_firingSound = Clip("Gun");
            return gun;
        }

        /// <summary>The laser turret in Laser mode: a beam that hurts and slows its target every Slow_Duration seconds.</summary>
        private static cscr_Equipment Laser(int level)
        {
            var laser = LaserTurret("Laser", level, 60 + 20 * level, LaserTurretMode.Laser);
            laser.lr_lineRenderer = Part("Beam", laser.trf_modelContainer, Vector3.zero).AddComponent<LineRenderer>();
            laser.se_statusEffect = new cscr_StatusEffect(8 + 4 * level, 0.1f, 0.25f, 0, 0);
            return laser;
        }

        /// <summary>The laser turret in Water mode: a water jet, fired while still turning, that slows its target down and scares it off for a while.</summary>
        private static cscr_Equipment WaterCannon()
        {
            var cannon = LaserTurret("WaterCannon", 0, 50, LaserTurretMode.Water);
            cannon.flt_firerate = 120;
            cannon.pt_projectile = Projectile<cscr_Projectile>("Water", new cscr_StatusEffect(20, 0.5f, 1, 3, 0));
            return cannon;
        }

        /// <summary>The laser turret in EMP mode: a slow pulse that slows and hurts every boat around its hit.</summary>
        private static cscr_Equipment Emp()
        {
            var emp = LaserTurret("EMP", 0, 70, LaserTurretMode.EMP);
            emp.flt_firerate = 60;
            var pulse = Projectile<cscr_Projectile_EMP>("Pulse", new cscr_StatusEffect(25, 0.5f, 3, 0, 12));
            pulse.flt_movementSpeed = 40;
            pulse.dtn_travelExplosion = Explosion("Heatwave");
            emp.pt_projectile = pulse;
            return emp;
        }

        private static cscr_Turret_Laser LaserTurret(string name, int level, int price, LaserTurretMode mode)
        {
            var turret = Equipment<cscr_Turret_Laser>(name, level, price, WeightClass.Light, 5, 70 + 10 * level);
            Mount(turret, 1);
            turret.ltm_mode = mode;
            turret.ac_firingSound = Clip(name);
            return turret;
        }

        /// <summary>
        /// The turning parts, with the range ring, the targeter and the crosshair: "Base" turns about the
        /// container's z (up), "Head" tilts about x, and the muzzles look along the head's -y, which is forward.
        /// </summary>
        private static void Mount(cscr_Turret_Fire turret, int muzzles)
        {
            Aim(turret);
            turret.trf_base = Part("Base", turret.trf_modelContainer, Vector3.zero).transform;
            turret.trf_head = Part("Head", turret.trf_base, new Vector3(0, 0, 0.5f)).transform;
            turret.trf_muzzles = Enumerable.Range(0, muzzles).Select(i => Part("Muzzle " + i, turret.trf_head, new Vector3(0.3f * i, -1, 0)).transform).ToArray();
            foreach (Transform muzzle in turret.trf_muzzles)
                muzzle.localRotation = Quaternion.Euler(90, 0, 0);
            turret.flt_baseTurnSpeed = turret.flt_headTurnSpeed = 120;
            turret.prefab_crosshair = Engine.Prefab(() => Part("Crosshair", null, Vector3.zero).AddComponent<MeshRenderer>().gameObject);
        }

        private static T Projectile<T>(string name, cscr_StatusEffect effect) where T : cscr_Projectile
        {
            return Engine.Prefab(() =>
            {
                var projectile = new GameObject(name).AddComponent<T>();
                projectile.se_statusEffect = effect;
                projectile.flt_dieTimeAfterHit = 0.2f;
                projectile.dtn_hitExplosion = Explosion(name + " Hit");
                return projectile.gameObject;
            }).GetComponent<T>();
        }

        // ---- add-ons ----

        /// <summary>The radar: its sweep line from "RadarAnchor"; it draws the level border on the minimap layer.</summary>
        private static cscr_Equipment Radar()
        {
            var radar = Equipment<cscr_Addon_Radar>("Radar", 0, 40, WeightClass.Light, 0, 150);
            radar.trf_radarAnchor = Part("RadarAnchor", radar.trf_modelContainer, new Vector3(0, 0, 2)).transform;
            // The sweep passes the water (4), the player's ships (8) and the minimap markers.
            radar.ignore_layer = (1 << 4) | (1 << 8) | (1 << MinimapLayer);
            radar.flt_rotateSpeed = 90;
            return radar;
        }

        /// <summary>The searchlight follows a boat in range and makes the ship's turrets turn, fire and hit harder.</summary>
        private static cscr_Equipment Searchlight()
        {
            var light = Equipment<cscr_Addon_Searchlight>("Searchlight", 0, 30, WeightClass.Light, 0, 80);
            Aim(light);
            light.trf_base = Part("LightBase", light.trf_modelContainer, Vector3.zero).transform;
            light.trf_beam = Part("Beam", light.trf_base, new Vector3(0, 0, 1)).transform;
            light.trf_beam.gameObject.AddComponent<Light>().type = LightType.Spot;
            light.bonusSAMultiplier = new cscr_StatusEffect(1.5f, 1, 1, 1, 1);
            return light;
        }

        /// <summary>The loudspeaker: now and then sends boats in range back to where they came from.</summary>
        private static cscr_Equipment Propaganda()
        {
            var speaker = Equipment<cscr_Addon_Propaganda>("Propaganda", 0, 40, WeightClass.Light, 5, 80);
            Aim(speaker, false);
            speaker.muzzle = Part("Speaker", speaker.trf_modelContainer, new Vector3(0, 0, 1));
            speaker.dtn_muzzleFlash = Explosion("Speaker Flap");
            speaker.ac_speakerAnnounce = Clip("Propaganda");
            return speaker;
        }

        /// <summary>The boats add-on: the dock "Anchor" and its rubber boat, which boards ships and picks up castaways in range.</summary>
        private static cscr_Equipment Boats()
        {
            var dock = Equipment<cscr_Addon_Boats>("RubberBoat", 0, 50, WeightClass.Light, 0, 100);
            Aim(dock, false);
            dock.gobj_anchorPosition = Part("Anchor", dock.transform, Vector3.zero);
            GameObject go = Part("Rubber Boat", dock.transform, Vector3.zero);
            var boat = go.AddComponent<cscr_Rubberboat>();
            Craft(go, cscr_GridObject.GridType.Rubberboat, 20);
            boat.ab_dock = dock;
            boat.ascom_assault = Assault(go);
            boat.recom_rescue = go.AddComponent<cscr_RescueComponent>();
            boat.recom_rescue.animations = new Animation[0];
            boat.trf_pirateSpawns = Parts("Captive", go.transform, 3);
            boat.trf_marines = Parts("Marine", go.transform, 2);
            boat.flt_assaultTimeSmall = 2;
            MenuScenes.Bind(boat, "bt_timer", BusyTimer(go.transform));
            dock.gobj_boat = go;
            return dock;
        }

        /// <summary>The sea mine: a pirate boat within its range sets it off, hurting every boat around.</summary>
        private static cscr_Equipment Mine()
        {
            var mine = Equipment<cscr_Mine>("Seamine", 0, 15, WeightClass.Light, 0, 6);
            mine.dtn_detonatorPrefab = Explosion("Mine Explosion");
            mine.ac_detonateSound = Clip("Mine");
            mine.ac_placeSound = Clip("Splash");
            return mine;
        }

        /// <summary>The buoy: its light follows a boat, and player ships in range go faster.</summary>
        private static cscr_Equipment Buoy()
        {
            var buoy = Equipment<cscr_Buoy>("Buoy", 0, 20, WeightClass.Light, 0, 40);
            Aim(buoy);
            Part("Beam", buoy.trf_modelContainer, new Vector3(0, 0, 2)).AddComponent<Light>().type = LightType.Spot;
            buoy.ac_placeSound = Clip("Splash");
            return buoy;
        }

        // ---- helipads and helicopters ----

        /// <summary>
        /// A helipad and the helicopter it creates on its first purchase, landed on its "AnchorPoint": assault
        /// (boards ships and takes captives), attack (rockets, limited ammunition; the pad's targeter picks
        /// its target) or rescue (picks castaways from wrecks). The upgrade's helicopter is the one the
        /// helicopter upgrades to.
        /// </summary>
        private static cscr_Equipment Helipad<T>(string kind, int level) where T : cscr_Helicopter
        {
            var pad = Equipment<cscr_Turret_Helipad>(kind + " Helipad", level, 70 + 10 * level, WeightClass.Medium, 0, 120 + 20 * level);
            Aim(pad, typeof(T) == typeof(cscr_Helicopter_Attack));
            Part("AnchorPoint", pad.transform, new Vector3(0, 0.5f, 0));
            var heli = Helicopter<T>(kind, level);
            if (level == 0)
                heli.UpgradeTo = Helicopter<T>(kind, 1);
            pad.heli_helicopter = heli;
            return pad;
        }

        private static T Helicopter<T>(string kind, int level) where T : cscr_Helicopter
        {
            return Engine.Prefab(() =>
            {
                var go = new GameObject(kind + " Helicopter" + (level > 0 ? " upgr " + level : ""));
                var heli = go.AddComponent<T>();
                Craft(go, cscr_GridObject.GridType.Helicopter, 40 + 5 * level);
                heli.mtr_mainRotor = Rotor(go.transform, "MainRotor", new Vector3(0, 900, 0));
                heli.mtr_rearRotor = Rotor(go.transform, "RearRotor", new Vector3(900, 0, 0));
                heli.ac_flight = Clip("Rotor");
                heli.flt_restockTime = 2;
                heli.flt_maxVerticalVelocity = 20;
                MenuScenes.Bind(heli, "bt_timer", BusyTimer(go.transform));
                var assault = heli as cscr_Helicopter_Assault;
                var attack = heli as cscr_Helicopter_Attack;
                var rescue = heli as cscr_Helicopter_Rescue;
                if (assault)
                    Assault(go).int_maxCaptives = 3 + level;
                if (attack)
                {
                    attack.trf_muzzles = Parts("Rocket Pod", go.transform, 2);
                    attack.int_ammo = 12 + 6 * level;
                    attack.pt_projectile = Projectile<cscr_Projectile_Missile>("Rocket", new cscr_StatusEffect(15 + 5 * level, 0, 0, 0, 4));
                    attack.ac_firingSound = Clip("Rocket");
                }
                if (rescue)
                {
                    rescue.recom_rescue = go.AddComponent<cscr_RescueComponent>();
                    rescue.recom_rescue.animations = new Animation[0];
                    rescue.int_maxPirates = 4 + 2 * level;
                    rescue.flt_unloadTime = 2;
                }
                return go;
            }).GetComponent<T>();
        }

        private static cscr_Motor Rotor(Transform parent, string name, Vector3 speed)
        {
            var rotor = Part(name, parent, Vector3.up).AddComponent<cscr_Motor>();
            rotor.vct3_maxAngularVelocity = speed;
            rotor.flt_accelerationTime = 0.5f;
            return rotor;
        }

        /// <summary>The assault parts: no stage animations or lifted models, so a boarding plays no pictures.</summary>
        private static cscr_AssaultComponent Assault(GameObject go)
        {
            var assault = go.GetComponent<cscr_AssaultComponent>() ?? go.AddComponent<cscr_AssaultComponent>();
            assault.animations = new Animation[0];
            assault.trf_pt1_FadingObjectsLarge = assault.trf_pt2_FadingObjectsLarge = new Transform[0];
            assault.trf_pt1_FadingObjectsSmall = assault.trf_pt2_FadingObjectsSmall = new Transform[0];
            assault.trf_pt2_LiftedPiratesSmall = assault.trf_pt3_FadingObjectsSmall = new Transform[0];
            assault.flt_guysFadeTime = 1;
            return assault;
        }

        /// <summary>The busy timer's billboard with its progress circle, hidden until a timer runs.</summary>
        private static cscr_BusyTimer BusyTimer(Transform parent)
        {
            GameObject go = Part("BusyTimer", parent, Vector3.up * 3);
            go.AddComponent<cscr_Billboard>();
            var timer = go.AddComponent<cscr_BusyTimer>();
            timer.pc_progress = Part("Progress", go.transform, Vector3.zero).AddComponent<MeshRenderer>().gameObject.AddComponent<cscr_ProgressCircular>();
            return timer;
        }

        /// <summary>A craft's place on the grids and its mover (already added by its script's RequireComponent).</summary>
        private static void Craft(GameObject go, cscr_GridObject.GridType type, float speed)
        {
            go.GetComponent<cscr_GridObject>().Type = type;
            var mover = go.GetComponent<cscr_MovingGridObject>();
            mover.maxMoveSpeed = speed;
            mover.maxTurnSpeed = 120;
            mover.ps_engineSmoke = new ParticleSystem[0];
        }

        // ---- helpers ----

        /// <summary>
        /// The equipment's root with the script, its icons, the "UpgradeHandle" and the model container; an
        /// upgrade (level above 0) also brings the particle its handle shows.
        /// </summary>
        private static T Equipment<T>(string name, int level, int price, WeightClass weight, float min, float max) where T : cscr_Equipment
        {
            var eq = new GameObject(level > 0 ? name + " upgr " + level : name).AddComponent<T>();
            eq.str_equipmentName = level > 0 ? name + " Mk" + (level + 1) : name;
            eq.str_tooltip = eq.str_equipmentName + " (" + weight + ")";
            eq.tex2_icon = Tex(name);
            eq.tex2_disabled = Tex(name + " Disabled");
            eq.tex2_used = Tex(name + " Used");
            eq.int_price = price;
            eq.wc_weightClass = weight;
            eq.flt_minRange = min;
            eq.flt_maxRange = max;
            Part("UpgradeHandle", eq.transform, Vector3.up);
            eq.trf_modelContainer = Part("Model", eq.transform, Vector3.zero).transform;
            eq.trf_modelContainer.localRotation = Quaternion.Euler(-90, 0, 0);
            if (level > 0)
                eq.gobj_upgradeparticle = Engine.Prefab(() => Part("Upgrade Sparkle", null, Vector3.zero).AddComponent<ParticleSystem>().gameObject);
            return eq;
        }

        /// <summary>The range ring and, with a targeter, the target choice.</summary>
        private static void Aim(cscr_Equipment eq, bool targeter = true)
        {
            eq.gameObject.AddComponent<cscr_RangeIndicator>();
            if (targeter)
                eq.gameObject.AddComponent<cscr_Targeter>();
        }

        private static Detonator Explosion(string name)
        {
            return Engine.Prefab(() =>
            {
                var detonator = new GameObject(name).AddComponent<Detonator>();
                detonator.duration = 1;
                Part("Flash", detonator.transform, Vector3.zero).AddComponent<ParticleSystem>();
                return detonator.gameObject;
            }).GetComponent<Detonator>();
        }

        private static cscr_Equipment Prefab(Func<cscr_Equipment> build)
        {
            return Engine.Prefab(() => build().gameObject).GetComponent<cscr_Equipment>();
        }

        /// <summary>Levels 0 .. levels-1 of one equipment, each naming the next in eqt_upgradesTo.</summary>
        private static cscr_Equipment Chain(Func<int, cscr_Equipment> build, int levels)
        {
            cscr_Equipment next = null;
            for (int level = levels - 1; level >= 0; level--)
            {
                int l = level;
                cscr_Equipment eq = Prefab(() => build(l));
                eq.eqt_upgradesTo = next;
                next = eq;
            }
            return next;
        }

        private static GameObject Part(string name, Transform parent, Vector3 localPosition)
        {
            var go = new GameObject(name);
            go.transform.parent = parent;
            go.transform.localPosition = localPosition;
            go.transform.localRotation = Quaternion.identity;
            return go;
        }

        private static Transform[] Parts(string name, Transform parent, int count)
        {
            return Enumerable.Range(0, count).Select(i => Part(name + " " + i, parent, Vector3.up)).Select(g => g.transform).ToArray();
        }
    }
}
