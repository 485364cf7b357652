// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> s_Prefs;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_Prefs != null) return s_Prefs;
                s_Prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split(new[] { '\t' }, 3);
                        if (p.Length < 3) continue;
                        string v = p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
                        s_Prefs[p[0]] = p[1] == "i" ? (object)int.Parse(v, CultureInfo.InvariantCulture) : p[1] == "f" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
                    }
                return s_Prefs;
            }
        }

        private static void Write()
        {
            var lines = new List<string>();
            foreach (var pair in Prefs)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string v = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(pair.Key + "\t" + type + "\t" + v.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t"));
            }
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Reload() { s_Prefs = null; }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Prefs.Remove(key)) Write(); }
        public static void Save() { Write(); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }

        /// <summary>
        /// Each setter, like DeleteKey, writes the whole file at once; Unity keeps changes in
        /// memory until Save or quit, so here Save only rewrites what is already on disk.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = value; Write(); }
        public static void SetFloat(string key, float value) { Prefs[key] = value; Write(); }
        public static void SetString(string key, string value) { Prefs[key] = value; Write(); }
    }
}
