// Stand-in for UnityEngine.Time: the simulated clock that UnityEngine.Engine advances each frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float frameDelta;
        internal static bool inFixed;
        public static float time { get; internal set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Any value is stored here; Unity rejects a timeScale outside 0 to 100 with an error.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Reset()
        {
            frameDelta = 0; inFixed = false; time = unscaledTime = unscaledDeltaTime = fixedTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
            fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0;
        }
    }
}
