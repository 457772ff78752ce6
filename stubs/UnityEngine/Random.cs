// Plain stand-in for the Unity engine's Random: System.Random, seeded and repeatable with InitState.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        internal static void Reset() => InitState(0);

        public static float value => (float)rng.NextDouble();

        // Inclusive of both ends for floats, exclusive of max for ints, as Unity.
        public static float Range(float min, float max) => min + (max - min) * (float)(rng.Next(0, 16777217) / 16777216.0);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }
}
