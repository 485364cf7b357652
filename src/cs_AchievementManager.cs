using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Creates the achievements, re-checks them on every stat update and unlocks them on Steam when it
/// is up.
/// </summary>
public class cs_AchievementManager
{
    private static cs_AchievementManager instance;

    private List<cs_Achievement> list_achievements = new List<cs_Achievement>();

    public static cs_AchievementManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new cs_AchievementManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Runs at every menu start, so it rebuilds the list and subscribes only once.
    /// </summary>
    public void init()
    {
        list_achievements.Clear();
        list_achievements.Add(new MISSION_10_COMPLETE());

        // Achievements already unlocked on Steam stay unlocked.
        if (SteamManager.Initialized)
        {
            foreach (cs_Achievement achievement in list_achievements)
            {
                bool bool_achieved;
                SteamUserStats.GetAchievement(achievement.ApiName, out bool_achieved);
                achievement.Unlocked = bool_achieved;
            }
        }

        cs_StatManager.Instance.StatUpdated -= OnStatUpdated;
        cs_StatManager.Instance.StatUpdated += OnStatUpdated;
        CheckAchievements();
    }

    public void UnlockAchievement(string apiName)
    {
        foreach (cs_Achievement achievement in list_achievements)
        {
            if (achievement.ApiName == apiName)
            {
                achievement.Unlocked = true;
            }
        }

        if (SteamManager.Initialized)
        {
            SteamUserStats.SetAchievement(apiName);
            SteamUserStats.StoreStats();
        }
    }

    private void OnStatUpdated(object value, System.Type valueType)
    {
        CheckAchievements();
    }

    private void CheckAchievements()
    {
        foreach (cs_Achievement achievement in list_achievements)
        {
            if (!achievement.Unlocked && achievement.CheckUnlockStatus())
            {
                UnlockAchievement(achievement.ApiName);
            }
        }
    }
}
