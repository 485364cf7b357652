/*
 * Builds the smallest mission scene that the game components wake in, then tests waves and wrecks
 * with it. MissionStage registers the buoy and mine prefabs and a level scene, fills that scene
 * with the named and tagged objects, and runs the caller's build step inside the scene setup. The
 * wave test follows boats from a hidden start, through their release into a turned spawn box, to
 * their removal. The wreck test deploys castaways, takes them and waits for the wreck to fade.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The least of a mission scene that the armory, the mission and pirate boats wake in.</summary>
static class MissionStage
{
    /// <summary>
    /// Adds each listed component in order; with no types the result is a bare object with only its
    /// name and transform.
    /// </summary>
    public static GameObject Go(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (Type type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>Loads a scene named like a level (the armory reads the level from the name), then the rest.</summary>
    public static void Load(Action build)
    {
        Engine.RegisterResource("Marine/Obstacles/Buoy", Engine.Prefab(() => Go("Buoy", typeof(cscr_Buoy))));
        Engine.RegisterResource("Marine/Obstacles/Seamine", Engine.Prefab(() => Go("Seamine", typeof(cscr_Mine))));
        // The scene is only registered here and built when LoadLevel runs, so build() finds the
        // camera, cache and armory already in place.
        Engine.RegisterScene("Stage_1", 99, () =>
        {
            Go("Main Camera", typeof(Camera)).tag = "MainCamera";
            Go("Cache", typeof(cscr_ObjectCache));
            foreach (string name in new[] { "Buoy NE", "Buoy NW", "Buoy SE", "Buoy SW" }) Go(name);
            Go("Water", typeof(MeshRenderer));
            Go("Spawn points").tag = "Player";
            GameObject armory = Go("Armory");
            Go("GUI").transform.parent = armory.transform;
            // GUI and Panel go in before cscr_Armory is added, so they already exist when Unity
            // runs the armory's Awake inside AddComponent.
            Go("Panel").transform.parent = armory.transform.GetChild(0);
            armory.AddComponent<cscr_Armory>();
            build();
        });
        Engine.LoadLevel("Stage_1");
    }

    /// <summary>A pirate boat with the two-material health bar and the (empty) pirate spawn group it looks for.</summary>
    public static cscr_AIUnit Boat(string name, Vector3 position)
    {
        GameObject boat = Go(name);
        boat.transform.position = position;
        GameObject bar = Go("Healthbar", typeof(MeshRenderer));
        bar.GetComponent<Renderer>().materials = new Material[2];
        bar.transform.parent = boat.transform;
        // GetChild(0) is the health bar, so the Count text hangs under it. The bar, the text and
        // the Pirates group all exist before AddComponent wakes the unit.
        Go("Count", typeof(TextMesh)).transform.parent = boat.transform.GetChild(0);
        GameObject spawns = Go("Pirates");
        spawns.tag = "PirateSpawn";
        spawns.transform.parent = boat.transform;
        var unit = boat.AddComponent<cscr_AIUnit>();
        // Set after the unit wakes, so the boat carries no pirates.
        unit.pir_pirates = new cscr_Pirate[0];
        return unit;
    }
}

public class WaveTests
{
    [Fact]
    public void WaveReleasesItsBoatsCountsThemDownOnceEachAndCompletesWhenEmpty()
    {
        Engine.Reset();
        cscr_Mission mission = null;
        cscr_Wave wave = null;
        cscr_SpawnBox box = null;
        var boats = new cscr_AIUnit[2];
        MissionStage.Load(() =>
        {
            box = MissionStage.Go("Box", typeof(cscr_SpawnBox)).GetComponent<cscr_SpawnBox>();
            box.transform.position = new Vector3(100, 0, 50);
            box.transform.rotation = Quaternion.Euler(0, 30, 0);
            box.GetComponent<cscr_GridObject>().flt_gridX = 4;
            mission = MissionStage.Go("Mission", typeof(cscr_Mission)).GetComponent<cscr_Mission>();
            mission.timeBeforeFirstWave = 0;
            mission.arr_objectives = new cscr_CivilianUnit[0];
            wave = MissionStage.Go("Wave 1", typeof(cscr_Wave)).GetComponent<cscr_Wave>();
            wave.transform.parent = mission.transform;
            wave.spawnBoxes = new[] { box };
            wave.units = boats;
            for (int i = 0; i < boats.Length; i++) boats[i] = MissionStage.Boat("Boat " + i, Vector3.zero);
        });
        int changes = 0;
        wave.RemainingChanged += () => changes++;
        Engine.Step(0.02f);
        // One step after loading, a boat whose wave has not started is still inactive.
        Assert.False(boats[0].gameObject.activeInHierarchy);

        // No time before the first wave: it starts at once.
        mission.StartMission();
        foreach (cscr_AIUnit boat in boats)
        {
            Assert.True(boat.gameObject.activeInHierarchy);
            Assert.Same(wave, boat.Wave);
            // Each boat lands inside the spawn box's grid area, even though the box is off the
            // origin and turned 30 degrees.
            Assert.True(box.GridObject.IsInsideMe(boat.transform.position));
        }
        Assert.Equal(2, cscr_ObjectCache.Instance.roc_aiUnits.Count);
        Assert.Equal(2, mission.Remaining);
        Assert.Same(wave, mission.FirstActiveWave);

        // Reported killed (as Die does), then again by OnDestroy: it counts once.
        wave.UnitKilled(boats[0]);
        Object.Destroy(boats[0].gameObject);
        Engine.Step(0.02f);
        // Remaining drops from 2 to 1, not 0, so the kill report and the later OnDestroy count
        // this boat once. The wave stays the first active one while a boat is left.
        Assert.Equal(1, mission.Remaining);
        Assert.Single(cscr_ObjectCache.Instance.roc_aiUnits);
        Assert.Same(wave, mission.FirstActiveWave);

        Object.Destroy(boats[1].gameObject);
        Engine.Step(0.02f);
        Assert.Equal(0, mission.Remaining);
        Assert.Null(mission.FirstActiveWave);
        // The run raises RemainingChanged three times, one more than the two drops in Remaining.
        Assert.Equal(3, changes);
    }

    [Fact]
    public void WreckHandsOutItsCastawaysThenLeavesTheCacheAndGoesAway()
    {
        Engine.Reset();
        cscr_Pirate castawayPrefab = Engine.Prefab(() =>
        {
            GameObject pirate = MissionStage.Go("Castaway");
            MissionStage.Go("Body", typeof(MeshRenderer)).transform.parent = pirate.transform;
            var p = pirate.AddComponent<cscr_Pirate>();
            p.trf_body = pirate.transform.GetChild(0);
            return pirate;
        }).GetComponent<cscr_Pirate>();
        cscr_Wreck wreckPrefab = Engine.Prefab(() => MissionStage.Go("Wreck", typeof(cscr_Wreck))).GetComponent<cscr_Wreck>();
        // The prefab is configured after it is made, so each instance gets this castaway prefab
        // and a one-entry skin list.
        wreckPrefab.pir_castaway = castawayPrefab;
        wreckPrefab.pir_skins = new[] { new Material((Shader)null) };
        Engine.Build(() =>
        {
            MissionStage.Go("Cache", typeof(cscr_ObjectCache));
            MissionStage.Go("RTSCamera", typeof(cscr_CameraContainer)).GetComponent<cscr_CameraContainer>().camera = MissionStage.Go("Camera", typeof(Camera)).GetComponent<Camera>();
        });

        var wreck = (cscr_Wreck)Object.Instantiate(wreckPrefab, new Vector3(10, 0, 10), Quaternion.identity);
        var skin = new Material((Shader)null);
        wreck.DeployCastaway(skin, false);
        wreck.DeployCastaway(null, false);
        Assert.Equal(2, wreck.RemainingCastaways);
        Assert.Contains(wreck, cscr_ObjectCache.Instance.roc_wrecks);
        Engine.Step(0.02f);

        // Taking one hands it over; a castaway destroyed elsewhere is dropped.
        cscr_Pirate first = wreck.GetCastaway(true);
        Assert.Same(skin, first.trf_body.GetComponent<Renderer>().sharedMaterial);
        // The taken castaway is detached from the wreck, which is why it survives the wreck's
        // removal below.
        Assert.Null(first._transform.parent);
        // The second castaway is destroyed outside the wreck. After the frames, the wreck counts
        // none left and has removed itself from the cache's wreck list.
        Object.Destroy(wreck.GetCastaway(false).gameObject);
        Host.Program.Frames(0.04f);
        Assert.Equal(0, wreck.RemainingCastaways);
        Assert.Empty(cscr_ObjectCache.Instance.roc_wrecks);

        Host.Program.Frames(wreck.flt_fadeTime + 0.1f);
        // Unity's overloaded == reports a destroyed object as null, so this shows the wreck is
        // gone once its fade time has passed.
        Assert.True(wreck == null);
        Assert.True(first != null);
    }
}
