/*
 * Reports game events to the GameAnalytics SDK through static helpers. SetConfig writes per-store
 * settings into the SDK's Resources settings asset. The other methods wrap progression, design and
 * business events with fixed event names.
 */
using GameAnalyticsSDK.Setup;
using GameAnalyticsSDK;

namespace Weltavex
{
    public class AnalyticsManager
    {
        /// <summary>
        /// Writes only slot 0 of the settings arrays. If the asset is not found it does nothing. It
        /// reads GameManager.Instance.version, so GameManager must already exist when this is
        /// called.
        /// </summary>
        public static void SetConfig(bool isGoogle)
        {
            Settings gameAnalyticsObj = UnityEngine.Resources.Load<Settings>("GameAnalytics/Settings");

            if (gameAnalyticsObj != null)
            {
                gameAnalyticsObj.SelectedPlatformStudio[0] = "kunpogames";

                if (isGoogle)
                { //google play
                    gameAnalyticsObj.SelectedPlatformGame[0] = "Loner-GP";
                    gameAnalyticsObj.SetKeys("YOUR_GAME_KEY_GP", "YOUR_SECRET_KEY_GP");
                    gameAnalyticsObj.Build[0] = GameManager.Instance.version;
                }
                else
                {//app store
                    gameAnalyticsObj.SelectedPlatformGame[0] = "Loner-CN";
                    gameAnalyticsObj.SetKeys("YOUR_GAME_KEY_CN", "YOUR_SECRET_KEY_CN");
                    gameAnalyticsObj.Build[0] = GameManager.Instance.version;
                }
            }
        }

        /// <summary>
        /// The amount is always 1 and every optional field is an empty string, so only currency and
        /// item id vary between calls.
        /// </summary>
        public static void BusinessEvent(string currency, string itemID)
        {
            // New google play business event with all parameters
            GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay(currency, 1, string.Empty, // item type example: Gun
                                                                      itemID, string.Empty, // Shooting range
                                                                      string.Empty, // Receipt string
                                                                      string.Empty // Signature string
                                                                      );
        }

        /// <summary> 
        /// 总进度事件
        /// </summary>
        public static void StartAGame(GameManager.ThemeEnum theme, GameManager.GameTypeEnum gameType)
        {
            // Three-tier progression: "game", then the theme name, then the game type name.
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game", theme.ToString(), gameType.ToString()); // Score can be included (optional)
        }
        public static void EndAGame(GameManager.ThemeEnum theme, GameManager.GameTypeEnum gameType, string endReason, int score)
        {

            // The third tier here is the end reason rather than the game type, and the score is
            // attached to the completion.
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", theme.ToString(), endReason, score);
        }

        public static void CollectAPiece(string id, bool isAD)
        {
            // The third tier is "True" or "False", from bool.ToString, marking whether the piece
            // came from an ad.
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "piece", id, isAD.ToString()); // Score can be included (optional)
        }

        public static void WatchAD(string eventName, bool isSucc)
        {
            // The event id is "AD" plus eventName, so "X" gives "ADX". Note the value is inverted:
            // 0 means success and 1 means failure.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("AD" + eventName, isSucc ? 0f : 1f);
        }
        public static void Purchase(int code)
        {
            // The code is sent as the numeric value of a single "Purchase" design event.
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Purchase", code);
        }
    }
}
