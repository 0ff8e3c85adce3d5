// Stand-in for UnityEngine.Time: advances with EngineLoop.Step, by a fixed delta unless told otherwise.
namespace UnityEngine
{
    /// <summary>
    /// Keeps simulated clocks that move only in Advance, with time moving by dt times timeScale;
    /// unlike Unity, deltaTime is never capped at maximumDeltaTime and smoothDeltaTime is
    /// unsmoothed.
    /// </summary>
    public sealed class Time
    {
        static double now, unscaledNow, realNow, levelStart;
        static float scale = 1f;

        Time() { }

        public static float time { get { return (float)now; } }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return (float)unscaledNow; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)realNow; } }
        public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return scale; }
            set { if (value < 0f) { Debug.LogError("Time.timeScale can't be negative"); return; } scale = value; }
        }

        internal static double timeAsDouble { get { return now; } }

        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            now += deltaTime;
            unscaledNow += dt;
            realNow += dt;
        }

        internal static void LevelLoaded() { levelStart = now; }

        internal static void Reset()
        {
            now = unscaledNow = realNow = levelStart = 0;
            deltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }
}
