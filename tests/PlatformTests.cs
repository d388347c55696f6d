/*
 * Checks the platform layer: sign-in and achievements behind the Google button, purchase results
 * routed through KPlatformNew.Callback, analytics events and store keys, and the quality tier
 * chosen on first start. Callback results are expected to reach the callback of the call that is
 * waiting, and only one call may wait at a time. The tier theory reuses the effect check from
 * SettingsTests.
 */
using System.Collections;
using System.Collections.Generic;
using Fly;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Setup;
using UnityEngine;
using Weltavex;
using Xunit;
using Quality = Weltavex.KQuality.QualityEnum;

namespace Tests
{
    public class PlatformTests
    {
        [Fact]
        public void GoogleButtonLogsInThenShowsAchievementsWhichPiecesComplete()
        {
            Host host = T2.Menu(1200, false);
            // Logging out first makes the first click sign in. The second click, already signed
            // in, lists the achievements.
            KPlatformNew.Logout();
            Assert.Contains("signed in", host.Execute("click Google"));
            Assert.True(KPlatformNew.LoginFlag);
            foreach (string key in PiecesManager.GetPiecesByTheme(GameManager.ThemeEnum.Void, false))
            {
                PiecesManager.UnlockPiece(key);
            }
            PiecesManager.UnlockPiece("1206");
            string shown = host.Execute("click Google");
            // Every Void piece completes its achievement. One extra piece is expected to count as
            // 1 of 5 toward Tunnel, and other achievements stay hidden.
            Assert.Contains("Void: unlocked", shown);
            Assert.Contains("Tunnel: locked 1/5", shown);
            Assert.Contains("(hidden)", shown);
        }

        [Fact]
        public void CallbackHandsANativePurchaseResultToTheWaitingCall()
        {
            T2.Menu(1200, false);
            List<string> got = new List<string>();
            KPlatformNew.PurchaseWX("zen", (code, data) => got.Add("WX " + code));
            KPlatformNew.PurchaseZFB("zen", (code, data) => got.Add("ZFB " + code));
            // Both callbacks are expected to run before the purchase calls return, each with code
            // 1.
            Assert.Equal(new[] { "WX 1", "ZFB 1" }, got);
        }

        [Fact]
        public void CallbackIgnoresBadAndUnawaitedMessagesAndRefusesASecondWaitingCall()
        {
            T2.Menu(1200, false);
            KPlatformNew platform = GameObject.Find("KPlatformNew").GetComponent<KPlatformNew>();
            List<string> got = new List<string>();
            KPlatformNew.Login((code, data) => got.Add(code + " " + KUtils.GetString((Hashtable)data, "id", "-")));
            // The second Login is refused because the first is still waiting, so "second" never
            // appears.
            KPlatformNew.Login((code, data) => got.Add("second"));
            // Text that is not JSON and a protocol no call waits for are dropped. The first
            // protocol 10 message reaches the waiting Login with result "3" and data id 7 and
            // frees it. The last one then finds no waiting call and is dropped.
            platform.Callback("not json");
            platform.Callback("{\"protocol\":21,\"result\":0}");
            platform.Callback("{\"protocol\":10,\"result\":\"3\",\"data\":{\"id\":7}}");
            platform.Callback("{\"protocol\":10,\"result\":0}");
            Assert.Equal(new[] { "3 7" }, got);
        }

        [Fact]
        public void RoundsAndPurchasesSendAnalyticsAndSetConfigFillsTheStoreKeys()
        {
            Host host = T2.Menu(1200, false);
            AndroidInAppPurchaseManager.TestPaid = true;
            World.Run(host, "click Start", "wait 2", "crash", "wait 6", "click Zen", "wait 1", "click Buy", "wait 1");
            List<string> events = GameAnalytics.Recorded;
            // One round and one purchase give exactly four events: progression start and complete,
            // then a business event and a design event.
            Assert.Equal(4, events.Count);
            Assert.Equal("Progression:Start:game:Void:Normal", events[0]);
            Assert.StartsWith("Progression:Complete:game:Void:Coll", events[1]);
            Assert.Equal("Business:USD:1::com.weltavex.fly.zen6:", events[2]);
            Assert.Equal("Design:Purchase:0", events[3]);

            Settings settings = Resources.Load<Settings>("GameAnalytics/Settings");
            // SetConfig(true) and SetConfig(false) write different key sets into the first slot of
            // the loaded settings and change the selected platform game.
            AnalyticsManager.SetConfig(true);
            string game = settings.SelectedPlatformGame[0];
            Assert.Equal(new[] { "YOUR_GAME_KEY_GP", "YOUR_SECRET_KEY_GP", "1.1.0" }, new[] { settings.GameKey[0], settings.SecretKey[0], settings.Build[0] });
            AnalyticsManager.SetConfig(false);
            Assert.Equal(new[] { "YOUR_GAME_KEY_CN", "YOUR_SECRET_KEY_CN" }, new[] { settings.GameKey[0], settings.SecretKey[0] });
            Assert.NotEqual(game, settings.SelectedPlatformGame[0]);
        }

        [Theory]
        [InlineData(3001, 2001, 30, -1, Quality.High)]
        [InlineData(4000, 2500, 29, -1, Quality.Mid)]
        [InlineData(1499, 1399, 20, -1, Quality.Low)]
        [InlineData(1000, 1000, 20, (int)Quality.High, Quality.High)]
        public void FirstStartPicksATierFromTheDeviceAndASavedTierIsReused(int memory, int mhz, int shader, int saved, Quality expected)
        {
            Host host = World.Start("Fly");
            SystemInfo.systemMemorySize = memory;
            SystemInfo.processorFrequency = mhz;
            SystemInfo.graphicsShaderLevel = shader;
            if (saved >= 0)
            {
                // The tier is saved before the first frame runs, so startup can read it. A value
                // of -1 means no tier was saved.
                PlayerPrefs.SetInt("Quality_www", saved);
            }
            World.Run(host, "wait 0.5");
            Assert.Equal(expected, KQuality.Quality);
            // The chosen tier is also written back under the same key.
            Assert.Equal((int)expected, PlayerPrefs.GetInt("Quality_www", -1));
            SettingsTests.AssertEffects(expected == Quality.High);
        }
    }
}
