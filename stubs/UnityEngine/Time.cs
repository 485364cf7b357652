// Stand-in for the Unity engine: frame time, scaled by timeScale, set by the player loop.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Mathf.Max(0f, value); }
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // No cap is applied here, whereas Unity limits each frame's deltaTime to
            // Time.maximumDeltaTime.
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            // This only sums the frame steps passed in, unlike Unity, whose realtimeSinceStartup
            // follows the real clock.
            realtimeSinceStartup += dt;
        }

        internal static void LevelLoaded() { timeSinceLevelLoad = 0f; }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
        }
    }
}
