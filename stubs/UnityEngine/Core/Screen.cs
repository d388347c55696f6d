// Stand-in for UnityEngine.Screen, SystemInfo and SleepTimeout: a landscape 1280 x 720 mid-range phone.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// These are plain writable fields with fixed defaults. In Unity, width, height and dpi are
        /// read-only and report the real display.
        /// </summary>
        public static int width;
        public static int height;
        public static float dpi;
        public static int sleepTimeout;
        public static bool autorotateToLandscapeLeft;
        public static bool autorotateToLandscapeRight;

        static Screen()
        {
            Reset();
        }

        internal static void Reset()
        {
            width = 1280;
            height = 720;
            dpi = 320f;
            sleepTimeout = SleepTimeout.SystemSetting;
            autorotateToLandscapeLeft = true;
            autorotateToLandscapeRight = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize;
        public static int processorFrequency;
        public static int graphicsShaderLevel;
        public static bool supportsGyroscope;
        public static string deviceModel;

        static SystemInfo()
        {
            Reset();
        }

        internal static void Reset()
        {
            systemMemorySize = 3072;
            processorFrequency = 2000;
            graphicsShaderLevel = 45;
            supportsGyroscope = true;
            deviceModel = "Generic Phone";
        }
    }
}
