/*
 * Checks the settings panel and the modes it opens: language, input type, inversion, sensitivity
 * and quality tier, the About credits, and the Help and in-round touch guides. AssertEffects is
 * the shared check for the quality tier's visual effects and is also used by the platform tests.
 * Settings are set with toggles and sliders, then checked again after a restart to show they were
 * kept.
 */
using Fly;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Weltavex;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// High keeps both camera effects on, and every shield uses the blur material with a black
        /// tint. Otherwise the effects are off and shields get no material and the shield colour.
        /// </summary>
        internal static void AssertEffects(bool high)
        {
            Assert.Equal(high, Camera.main.GetComponent<FxPro>().enabled);
            Assert.Equal(high, Camera.main.GetComponent<BlurBehind>().enabled);
            foreach (Image shield in UIManager.Instance.shieldArr)
            {
                Assert.Equal(high ? UIManager.Instance.blurMaterial : null, shield.material);
                Assert.Equal(high ? Color.black : UIManager.Instance.shieldColor, shield.color);
            }
        }

        [Fact]
        public void PanelSetsLanguageInputAndQualityWhichReachTheGameAndAreKept()
        {
            Host host = T2.Menu(1200, false);
            // Each language toggle is followed by Escape, so the exit toast appears in that
            // language. The 2 second wait keeps the second Escape outside the quit window, giving
            // a second toast instead of quitting.
            World.Run(host, "click Setting", "wait 1", "toggle Simplified", "key Escape", "wait 2", "toggle English",
                "key Escape", "toggle Gyro");
            Assert.Equal(new[] { "再按一次退出", "Press again to exit" }, AndroidToast.Shown.ToArray());
            Assert.Equal(InputManager.inputTypeEnum.Gyro, InputManager.InputType);
            // The help button is hidden in Gyro mode. It is shown again in Touch mode, which also
            // clears the secure touch flag.
            Assert.False(SettingWidget.Instance.helpButton.gameObject.activeSelf);
            World.Run(host, "toggle Touch", "toggle YInverse", "slide Sensitivity 0.9", "toggle Low");
            Assert.False(InputManager.SecureTouchFlag);
            Assert.True(SettingWidget.Instance.helpButton.gameObject.activeSelf);
            Assert.Contains("\"v1.1.0\"", host.Show());
            AssertEffects(false);

            host = World.Restart(host, "Fly");
            World.Run(host, "wait 1");
            // The Low tier, Touch mode and the cleared flag survive the restart. Switching to High
            // turns the effects back on at once.
            Assert.Equal(KQuality.QualityEnum.Low, KQuality.Quality);
            AssertEffects(false);
            World.Run(host, "click Setting", "wait 1", "toggle High");
            AssertEffects(true);
            Assert.Equal(InputManager.inputTypeEnum.Touch, InputManager.InputType);
            Assert.False(InputManager.SecureTouchFlag);
            World.Run(host, "click SettingWidget/Close", "wait 1", "click Start", "axis 0 1", "wait 0.2");
            // With inversion and sensitivity 0.9 the scale is Lerp(0.7, 1.5, 0.9) = 0.7 + 0.8 *
            // 0.9 = 1.42, so an axis y of 1 gives -1.42.
            Assert.Equal(-Mathf.Lerp(0.7f, 1.5f, 0.9f), InputManager.InputData.y, 3);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void AboutRunsTheCreditsAndEndsItselfWithTheCurtainOnceTheStoryHasEnded()
        {
            Host host = T2.Menu(1200, false);
            // With the last piece unlocked, finishing the credits is expected to unlock the
            // curtain achievement, which stays hidden until then.
            PiecesManager.UnlockPiece(PiecesManager.LastPieceKey);
            GPAchievement curtain = GooglePlayManager.Instance.GetAchievement("YOUR_ACHIEVEMENT_ID_CURTAIN");
            Assert.Equal(GPAchievementState.STATE_HIDDEN, curtain.State);
            // Traditional is chosen first, so the credits heading is checked in that language.
            // After 60 seconds in all, the About round has ended and the game is back at Idle.
            World.Run(host, "click Setting", "wait 1", "toggle Traditional", "click About", "wait 10");
            Assert.Equal(GameManager.GameTypeEnum.About, GameManager.CurrGameType);
            Assert.Contains("text \"製作名單", host.Show());
            World.Run(host, "wait 50");
            Assert.Equal(GameManager.GameStatusEnum.Idle, GameManager.CurrStatus);
            Assert.Equal(GPAchievementState.STATE_UNLOCKED, curtain.State);
            Assert.Contains("Progression:Complete:game:Void:About score 0", GameAnalyticsSDK.GameAnalytics.Recorded);
        }

        [Fact]
        public void HelpRunsTheTouchGuideWhoseFingersSteerThePlane()
        {
            Host host = T2.Menu(1200, false);
            World.Run(host, "click Setting", "wait 1", "click Help", "wait 3");
            Assert.Equal(GameManager.GameTypeEnum.TouchGuide, GameManager.CurrGameType);
            // The guide shows the up hint and lifts the plane above 1.5. Passing one obstacle
            // switches to the down hint, and the plane drops below -1.5.
            Assert.Equal(ScriptLocalization.Guide.Up, GameWidget.Instance.hint.text);
            Assert.True(PlaneController.Instance.transform.position.y > 1.5f);
            World.Run(host, "pass", "wait 3");
            Assert.Equal(ScriptLocalization.Guide.Down, GameWidget.Instance.hint.text);
            Assert.True(PlaneController.Instance.transform.position.y < -1.5f);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void GuideOverlayPausesShowsTimedHintsThenClosesAndUnpauses()
        {
            Host host = T2.Menu(1200, false);
            World.Run(host, "click Start", "wait 1", "click Guide", "wait 1");
            GuideWidget guide = GuideWidget.Instance;
            GuideWidget.GuideData data = guide.touchGuideData;
            Assert.True(GameManager.Pause);
            // The overlay pauses the game, yet its hints still advance by their own durations. Two
            // seconds after the last duration it has closed, unpaused the game, restored timeScale
            // to 1 and stopped catching clicks.
            Assert.Equal(ScriptLocalization.Get(data.guideStrKey[0]), guide.hintText.text);
            World.Run(host, "wait " + data.guideStrDuration[0]);
            Assert.Equal(ScriptLocalization.Get(data.guideStrKey[1]), guide.hintText.text);
            World.Run(host, "wait " + (data.guideStrDuration[data.guideStrDuration.Length - 1] + 2));
            Assert.False(GameManager.Pause);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(guide.GetComponent<CanvasGroup>().blocksRaycasts);
        }

        [Fact]
        public void GuideOnTheStickShowsTheTouchHints()
        {
            Host host = T2.Menu(1200, false);
            // In Stick mode the guide is expected to show the touch hints; only the first hint is
            // checked.
            InputManager.InputType = InputManager.inputTypeEnum.Stick;
            World.Run(host, "click Start", "wait 1", "click Guide", "wait 1");
            GuideWidget guide = GuideWidget.Instance;
            Assert.Equal(ScriptLocalization.Get(guide.touchGuideData.guideStrKey[0]), guide.hintText.text);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
