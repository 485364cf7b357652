/*
 * Exercises the save system and Steam achievements against fresh folders. Each test calls
 * FreshFolders first. The round-trip test saves and reloads through Init, plants a cloud copy and
 * then a damaged file, and checks which progress wins. The achievement test feeds stat updates to
 * the stat manager and reads the achievements back.
 */
using System;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

public class SaveTests
{
    static void FreshFolders()
    {
        Engine.Reset();
        // Each setting gets a new empty folder named by a fresh GUID, so no file written by an
        // earlier test can be found here.
        foreach (string setting in new[] { "GAME_DATA_DIR", "GAME_STEAM_DIR" })
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable(setting, dir);
        }
    }

    [Fact]
    public void SaveRoundTripAndCloudRules()
    {
        FreshFolders();
        cscr_SaveManager.Init();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "localGOASave.dat")));
        Assert.Equal(0, cscr_SaveManager.GetLastLevel());

        cscr_SaveManager.SaveLevel(3, 2);
        cscr_SaveManager.Init();
        Assert.Equal(3, cscr_SaveManager.GetLastLevel());
        Assert.Equal(2, cscr_SaveManager.GetLastPlayed());

        // Another machine left level 5 in the cloud.
        Assert.True(cs_SteamCloudSave.Write(new cs_SaveGameData(5, 5)));
        // Writing the cloud copy leaves the local file untouched: a forced local load still reads
        // level 3.
        Assert.Equal(3, cs_LocalSave.Load(forceLocal: true).LastLevel);

        Assert.True(cs_SteamCloudSave.Write(new cs_SaveGameData(5, 5)));
        cscr_SaveManager.Init();
        Assert.Equal(5, cscr_SaveManager.GetLastLevel());
        // The cloud copy was written over the local file.
        Environment.SetEnvironmentVariable("GAME_STEAM_DIR", null);
        Assert.Equal(5, cs_LocalSave.Load().LastLevel);

        // A damaged file leaves the progress held so far.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "localGOASave.dat"), "damaged");
        cscr_SaveManager.Init();
        Assert.Equal(5, cscr_SaveManager.GetLastLevel());
    }

    [Fact]
    public void Mission10UnlocksOnLastLevelCompleted10()
    {
        FreshFolders();
        cscr_SaveManager.Init();
        bool achieved;
        SteamUserStats.GetAchievement("NOT_A_PIRATE", out achieved);
        Assert.True(achieved);

        cs_StatManager.Instance.InvokeStatUpdate("LastLevelCompleted", 9, typeof(int));
        SteamUserStats.GetAchievement("MISSION_10_COMPLETE", out achieved);
        Assert.False(achieved);

        cs_StatManager.Instance.InvokeStatUpdate("LastLevelCompleted", 10, typeof(int));
        SteamUserStats.GetAchievement("MISSION_10_COMPLETE", out achieved);
        Assert.True(achieved);
    }
}
