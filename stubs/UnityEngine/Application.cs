// Stand-in for the Unity engine: Application, Screen, Cursor, QualitySettings, Resources, Debug.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width, height;
        public override string ToString() { return width + " x " + height; }
    }

    public static class Application
    {
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
        public static bool isPlaying { get { return true; } }

        /// <summary>The folder in the setting GAME_DATA_DIR, else a folder in the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".navalgame");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoadAsync(name); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; } = true;

        public static Resolution[] resolutions
        {
            get
            {
                // This stub returns a fixed list, unlike Unity, which reports the modes the
                // monitor supports.
                int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                var list = new Resolution[sizes.GetLength(0)];
                for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1] };
                return list;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // This stub takes the new size at once, unlike Unity, which applies a resolution
            // switch when the current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset() { SetResolution(1024, 768, true); }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        internal static Texture2D s_Texture;

        /// <summary>
        /// This stub ignores the hotspot and cursor mode and keeps only the texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { s_Texture = texture; }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// This stub ignores the call, unlike Unity, which switches the active quality level.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadResource(path); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Engine.LoadResource(path);
            return systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void Break() { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
