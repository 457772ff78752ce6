// Plain stand-in for the Unity engine's Time: set by Host.Frame (deltaTime = unscaledDeltaTime = dt).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }
}
