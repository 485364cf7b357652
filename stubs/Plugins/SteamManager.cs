// Stand-in for the Steamworks.NET sample script SteamManager. There is no Steam client here: Steam counts
// as up only while the setting GAME_STEAM_DIR (environment variable) names the folder of the remote
// storage (see Steamworks.cs).
using System;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_STEAM_DIR")); }
    }
}
