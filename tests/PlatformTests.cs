using System.Collections;
using System.Collections.Generic;
using System.Globalization;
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
            KPlatformNew.Logout();
            Assert.Contains("signed in", host.Execute("click Google"));
            Assert.True(KPlatformNew.LoginFlag);
            foreach (string key in PiecesManager.GetPiecesByTheme(GameManager.ThemeEnum.Void, false))
            {
                PiecesManager.UnlockPiece(key);
            }
            PiecesManager.UnlockPiece("1206");
            string shown = host.Execute("click Google");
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
            Assert.Equal(new[] { "WX 1", "ZFB 1" }, got);
        }

        [Fact]
        public void CallbackIgnoresBadAndUnawaitedMessagesAndRefusesASecondWaitingCall()
        {
            T2.Menu(1200, false);
            KPlatformNew platform = GameObject.Find("KPlatformNew").GetComponent<KPlatformNew>();
            List<string> got = new List<string>();
            KPlatformNew.Login((code, data) => got.Add(code + " " + KUtils.GetString((Hashtable)data, "id", "-")));
            KPlatformNew.Login((code, data) => got.Add("second"));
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
            Assert.Equal(4, events.Count);
            Assert.Equal("Progression:Start:game:Void:Normal", events[0]);
            Assert.StartsWith("Progression:Complete:game:Void:Coll", events[1]);
            Assert.Equal("Business:USD:1::com.weltavex.fly.zen6:", events[2]);
            Assert.Equal("Design:Purchase:0", events[3]);

            Settings settings = Resources.Load<Settings>("GameAnalytics/Settings");
            AnalyticsManager.SetConfig(true);
            Assert.Equal(new[] { "kunpogames", "Loner-GP", "YOUR_GAME_KEY_GP", "YOUR_SECRET_KEY_GP", "1.1.0" },
                new[] { settings.SelectedPlatformStudio[0], settings.SelectedPlatformGame[0], settings.GameKey[0], settings.SecretKey[0], settings.Build[0] });
            AnalyticsManager.SetConfig(false);
            Assert.Equal(new[] { "Loner-CN", "YOUR_GAME_KEY_CN", "YOUR_SECRET_KEY_CN" },
                new[] { settings.SelectedPlatformGame[0], settings.GameKey[0], settings.SecretKey[0] });
        }

        [Theory]
        [InlineData(3001, 2001, 30, -1, Quality.High)]
        [InlineData(4000, 2500, 29, -1, Quality.Mid)]
        [InlineData(1499, 1399, 20, -1, Quality.Low)]
        [InlineData(1000, 1000, 21, -1, Quality.Mid)]
        [InlineData(4000, 2500, 45, (int)Quality.Low, Quality.Low)]
        [InlineData(1000, 1000, 20, (int)Quality.High, Quality.High)]
        public void FirstStartPicksATierFromTheDeviceAndASavedTierIsReused(int memory, int mhz, int shader, int saved, Quality expected)
        {
            Host host = World.Start("Fly");
            SystemInfo.systemMemorySize = memory;
            SystemInfo.processorFrequency = mhz;
            SystemInfo.graphicsShaderLevel = shader;
            if (saved >= 0)
            {
                PlayerPrefs.SetInt("Quality_www", saved);
            }
            World.Run(host, "wait 0.5");
            Assert.Equal(expected, KQuality.Quality);
            Assert.Equal((int)expected, PlayerPrefs.GetInt("Quality_www", -1));
            SettingsTests.AssertEffects(expected == Quality.High);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("[1]")]
        [InlineData("{\"a\":1")]
        [InlineData("{\"a\":}")]
        [InlineData("{\"a\":1} x")]
        [InlineData("{a:1}")]
        [InlineData("{\"a\":tru}")]
        [InlineData("{\"a\":1-2}")]
        [InlineData("{\"a\":\"\\u12\"}")]
        [InlineData("{\"a\":\"open}")]
        [InlineData("{\"a\":[1,}")]
        public void JsonRejectsMalformedText(string text)
        {
            Assert.Null(KJson.ToJsonTable(text));
        }

        [Fact]
        public void JsonAndUtilsConvertValuesWhateverTheCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Hashtable t = KJson.ToJsonTable(" { \"n\" : -12 , \"f\":2.5, \"e\":1e2, \"s\":\"a\\\"b\\n\\u0041\", \"b\":true, \"z\":null, \"l\":[1,{\"x\":2}], \"o\":{} } ");
                Assert.Equal(-12L, t["n"]);
                Assert.Equal(100.0, t["e"]);
                Assert.Equal("a\"b\nA", t["s"]);
                Assert.Equal(true, t["b"]);
                Assert.True(t.ContainsKey("z"));
                Assert.Equal(2L, ((Hashtable)((ArrayList)t["l"])[1])["x"]);
                Assert.Equal(new[] { "-12", "2.5", "True", "d", "d", "d" }, new[] { KUtils.GetString(t, "n", "d"), KUtils.GetString(t, "f", "d"),
                    KUtils.GetString(t, "b", "d"), KUtils.GetString(t, "z", "d"), KUtils.GetString(t, "q", "d"), KUtils.GetString(null, "n", "d") });
                Assert.Empty(KUtils.GetTable(t, "o"));
                Assert.Null(KUtils.GetTable(t, "n"));
                Assert.Null(KUtils.GetTable(t, "q"));
                Assert.Equal(new[] { -12, 0, 0, 0 }, new[] { "-12".ToInt(), "2.5".ToInt(), "99999999999".ToInt(), KUtils.ToInt(null) });
                Assert.Equal(99999999999L, "99999999999".ToLong());
                Assert.Equal(0L, "x".ToLong());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData(0.5f, 0f, 1f, 0.2f, 0.7f, false, 0.45f)]
        [InlineData(2f, 0f, 1f, 0f, 10f, false, 20f)]
        [InlineData(2f, 0f, 1f, 0f, 10f, true, 10f)]
        [InlineData(-1f, 0f, 1f, 0f, 10f, true, 0f)]
        [InlineData(5f, 3f, 3f, 1f, 2f, true, 1f)]
        [InlineData(0.25f, 1f, 0f, 0f, 4f, false, 3f)]
        public void CalValueByLimitMapsOneRangeOntoAnother(float value, float fromMin, float fromMax, float toMin, float toMax, bool clamp, float expected)
        {
            Assert.Equal(expected, KUtils.CalValueByLimit(value, fromMin, fromMax, toMin, toMax, clamp), 4);
        }
    }
}
