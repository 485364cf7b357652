// Stand-in for the Steamworks.NET API: only the remote storage and user stats calls the game's own code
// makes. Remote storage is files in the folder of the setting GAME_STEAM_DIR; stats and achievements are
// kept in memory for the run.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public static class SteamRemoteStorage
    {
        private static string PathOf(string pchFile)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("GAME_STEAM_DIR"), pchFile);
        }

        public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
        {
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_STEAM_DIR"));
            using (FileStream file = File.Create(PathOf(pchFile)))
            {
                file.Write(pvData, 0, cubData);
            }
            return true;
        }

        public static bool FileExists(string pchFile)
        {
            return File.Exists(PathOf(pchFile));
        }

        public static int GetFileSize(string pchFile)
        {
            return FileExists(pchFile) ? (int)new FileInfo(PathOf(pchFile)).Length : 0;
        }

        /// <summary>Returns the number of bytes read.</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
        {
            using (FileStream file = File.OpenRead(PathOf(pchFile)))
            {
                return file.Read(pvData, 0, cubDataToRead);
            }
        }
    }

    public static class SteamUserStats
    {
        private static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        private static readonly HashSet<string> achieved = new HashSet<string>();

        public static bool SetStat(string pchName, int nData)
        {
            stats[pchName] = nData;
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            achieved.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }
}
