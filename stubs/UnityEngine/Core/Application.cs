// Stand-in for UnityEngine.Application: a player (not the editor) that is playing; Quit saves the prefs.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isMobilePlatform { get; set; }
        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; }

        static Application()
        {
            Reset();
        }

        /// <summary>
        /// Only writes the URL to the console, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }

        internal static void Reset()
        {
            isMobilePlatform = false;
            targetFrameRate = -1;
        }
    }
}
