// Stand-in for the GameAnalytics SDK's settings asset (GameAnalyticsSDK.Setup.Settings): one slot a platform in each list.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK.Setup
{
    public class Settings : ScriptableObject
    {
        public List<string> SelectedPlatformStudio = new List<string>();
        public List<string> SelectedPlatformGame = new List<string>();
        public List<string> Build = new List<string>();
        public List<string> GameKey = new List<string>();
        public List<string> SecretKey = new List<string>();

        // Sets the keys of the first platform.
        public void SetKeys(string gameKey, string secretKey)
        {
            GameKey[0] = gameKey;
            SecretKey[0] = secretKey;
        }
    }
}
