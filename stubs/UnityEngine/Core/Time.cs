// Stand-in for UnityEngine.Time: simulated time that advances with the host's frames.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FixedDeltaTime = 0.02f;
        private static float _DeltaTime;
        internal static bool inFixedStep;

        public static float timeScale = 1f;

        public static float deltaTime
        {
            get { return inFixedStep ? FixedDeltaTime : _DeltaTime; }
        }

        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }

        /// <summary>
        /// This gives the simulated unscaled time, which advances only through BeginFrame, unlike
        /// Unity, which reports real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            unscaledDeltaTime = dt;
            _DeltaTime = dt * timeScale;
            time += _DeltaTime;
            unscaledTime += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            _DeltaTime = 0f;
            inFixedStep = false;
            timeScale = 1f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
