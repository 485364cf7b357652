// Stand-in for the Unity engine: seeded random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly object gate = new object();
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            lock (gate) rng = new System.Random(seed);
        }

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get { lock (gate) return rng.Next(0, 16777217) / 16777216f; }
        }

        public static int Range(int min, int max)
        {
            // Unity swaps a min above max and still draws; this returns min.
            if (max <= min) return min;
            lock (gate) return rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
