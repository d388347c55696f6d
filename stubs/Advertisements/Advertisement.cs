// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network here, so no ad is ever ready unless a test says so.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // Test switch: an ad is ready only while TestReady is set; a shown ad is watched to the end.
        public static bool TestReady;

        private static bool _IsInitialized;

        public static bool isInitialized
        {
            get { return _IsInitialized; }
        }

        public static void Initialize(string gameId)
        {
            _IsInitialized = true;
        }

        public static bool IsReady()
        {
            return _IsInitialized && TestReady;
        }

        // Shows the ad at once; with none ready the callback hears Failed.
        public static void Show(ShowOptions options)
        {
            ShowResult result = IsReady() ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Video ad: " + result);
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}
