// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK.GameAnalytics): each event is logged and recorded instead of sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
    }

    public static class GameAnalytics
    {
        // Every event sent, oldest first, e.g. "Progression:Start:game:Void:Normal", "Design:Purchase:1".
        public static List<string> Recorded = new List<string>();

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03)
        {
            Record("Progression:" + status + ":" + progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, string progression03, int score)
        {
            Record("Progression:" + status + ":" + progression01 + ":" + progression02 + ":" + progression03 + " score " + score);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("Design:" + eventName + ":" + eventValue);
        }

        /// <summary>
        /// The receipt and signature are ignored here and left out of the record, whereas the real
        /// SDK sends them with the event so the purchase can be validated.
        /// </summary>
        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Record("Business:" + currency + ":" + amount + ":" + itemType + ":" + itemId + ":" + cartType);
        }

        private static void Record(string gameEvent)
        {
            Recorded.Add(gameEvent);
            Debug.Log("GameAnalytics " + gameEvent);
        }
    }
}
