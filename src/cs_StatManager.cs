using System;
using System.Collections.Generic;
using Steamworks;

/// <summary>
/// Keeps the named stats ("LastLevelCompleted", "fleetComposition", ...) and tells the StatUpdated
/// listeners (the achievements) of every update. When Steam is up the stats are mirrored there as ints.
/// </summary>
public class cs_StatManager
{
    private static cs_StatManager instance;

    private Dictionary<string, object> dict_stats = new Dictionary<string, object>();

    public event StatEventHandler StatUpdated;

    public static cs_StatManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new cs_StatManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// A stat never updated reads as the default of its type, e.g. 0 for int.
    /// </summary>
    public object GetStatValue(string stat, Type type)
    {
        object value;
        if (dict_stats.TryGetValue(stat, out value))
        {
            return value;
        }
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    public void InvokeStatUpdate(string stat, object value, Type type)
    {
        dict_stats[stat] = value;

        if (SteamManager.Initialized)
        {
            SteamUserStats.SetStat(stat, Convert.ToInt32(value));
            SteamUserStats.StoreStats();
        }

        if (StatUpdated != null)
        {
            StatUpdated(value, type);
        }
    }
}
