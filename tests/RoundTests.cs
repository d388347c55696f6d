/*
 * Plays whole rounds through the host and checks scoring, the crash rewind, what survives a
 * restart, pausing and the background, the double Escape exit, which status changes GameManager
 * accepts, and how the average score is previewed and saved. Plane and Status shorten static
 * lookups that the tests repeat. Several tests read PlayerPrefs or restart the host, to show that
 * stats were written and not only held in memory.
 */
using Fly;
using UnityEngine;
using Weltavex;
using Xunit;

namespace Tests
{
    public class RoundTests
    {
        private static Transform Plane
        {
            get { return PlaneController.Instance.transform; }
        }

        private static GameManager.GameStatusEnum Status
        {
            get { return GameManager.CurrStatus; }
        }

        [Fact]
        public void ARoundScoresEachOpeningRewindsOnACrashAndItsStatsOutlastARestart()
        {
            Host host = World.Start("Fly");
            World.Run(host, "wait 1", "click Start");
            Assert.Equal(GameManager.GameStatusEnum.Gaming, Status);
            World.Run(host, "pass 3");
            Assert.Equal(3, GameManager.Score);

            // A crash moves the round to Ending and attaches the camera to the plane. Within 2.5
            // seconds the plane is carried back over 10 units. After 5.5 seconds in all the game
            // is idle, with the camera detached and the plane near the start.
            World.Run(host, "crash");
            float crashZ = Plane.position.z;
            Assert.Equal(GameManager.GameStatusEnum.Ending, Status);
            Assert.Same(Plane, FollowCamera.Instance.transform.parent);
            World.Run(host, "wait 2.5");
            Assert.True(Plane.position.z < crashZ - 10);
            World.Run(host, "wait 3");
            Assert.Equal(GameManager.GameStatusEnum.Idle, Status);
            Assert.Null(FollowCamera.Instance.transform.parent);
            Assert.True(Plane.position.z < 20);
            Assert.Contains("best 3, average 3 over 1 rounds", host.Show());
            Assert.Empty(EngineHost.Exceptions);

            // The distance text is captured before the restart, formatted to one decimal followed
            // by KM, and must show unchanged afterwards.
            string distance = GameManager.Voyage.ToString("F1") + "KM";
            host = World.Restart(host, "Fly");
            World.Run(host, "wait 0.1");
            string screen = host.Show();
            Assert.Contains("best 3, average 3 over 1 rounds", screen);
            Assert.Contains("\"" + distance + "\"", screen);

            // With default settings, an axis of 0.5, 1 is expected to lift and roll the plane.
            World.Run(host, "click Start", "axis 0.5 1", "wait 0.5");
            Assert.True(Plane.position.y > 1);
            Assert.InRange(Plane.eulerAngles.z, 10f, 90f);
        }

        [Fact]
        public void PauseStopsTimePlayResumesExitEndsAndTheBackgroundPauses()
        {
            Host host = World.Start("Fly");
            // An Exit click right after Pause is expected to leave the round running and paused. A
            // z that stays fixed for a second shows that time is stopped.
            World.Run(host, "wait 1", "click Start", "wait 1", "click Pause", "click Exit");
            float z = Plane.position.z;
            World.Run(host, "wait 1");
            Assert.True(GameManager.Pause);
            Assert.Equal(GameManager.GameStatusEnum.Gaming, Status);
            Assert.Equal(z, Plane.position.z);
            Assert.Contains("[Play]", host.Show());

            World.Run(host, "click Play", "wait 0.5");
            Assert.False(GameManager.Pause);
            Assert.True(Plane.position.z > z + 5);

            // Going to the background pauses the round and saves Voyage under the key that is read
            // back below.
            World.Run(host, "background on");
            z = Plane.position.z;
            World.Run(host, "wait 1.1");
            Assert.True(GameManager.Pause);
            Assert.Equal(z, Plane.position.z);
            Assert.Equal(GameManager.Voyage, PlayerPrefs.GetFloat("Voyage", 0), 3);

            // Exit from this pause ends the round, clears the pause and counts one round.
            World.Run(host, "click Exit");
            Assert.False(GameManager.Pause);
            Assert.Equal(GameManager.GameStatusEnum.Ending, Status);
            Assert.Equal(1, PlayerPrefs.GetInt("RoundNum", 0));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("1.6", false)]
        public void EscapeShowsAToastAndASecondWithinOneAndAHalfSecondsQuits(string gap, bool quits)
        {
            Host host = World.Start("Fly");
            World.Run(host, "wait 2", "key Escape", "wait " + gap, "key Escape");
            Assert.Contains("Press again to exit", AndroidToast.Shown);
            Assert.Equal(quits ? 1 : 2, AndroidToast.Shown.Count);
            Assert.Equal(quits, EngineHost.QuitRequested);
        }

        [Fact]
        public void StatusChangesOnlyFromTheStatesThatAllowThem()
        {
            Host host = World.Start("Fly");
            World.Run(host, "wait 0.5");
            // End while idle is expected to leave the status at Idle, yet still clear the pause
            // and set timeScale back to 1.
            GameManager.Pause = true;
            GameManager.End("Early");
            Assert.False(GameManager.Pause);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(GameManager.GameStatusEnum.Idle, Status);

            GameManager.Game(GameManager.GameTypeEnum.Normal);
            // Game is ignored while a round runs, so the type stays Normal.
            GameManager.Game(GameManager.GameTypeEnum.Zen);
            Assert.Equal(GameManager.GameTypeEnum.Normal, GameManager.CurrGameType);
            GameManager.Score = 4;
            GameManager.End("First");
            // The second End is ignored, so only one round, the high score of 4 and one complete
            // event are recorded.
            GameManager.End("Second");
            GameManager.Pause = true;
            // Game while Ending is ignored too, though the pause set just before it is cleared.
            GameManager.Game(GameManager.GameTypeEnum.Normal);
            Assert.Equal(GameManager.GameStatusEnum.Ending, Status);
            Assert.False(GameManager.Pause);
            Assert.Equal(1, PlayerPrefs.GetInt("RoundNum", 0));
            Assert.Equal(4, PlayerPrefs.GetInt("HighestScore", 0));
            Assert.Single(GameAnalyticsSDK.GameAnalytics.Recorded.FindAll(e => e.Contains("Complete")));
        }

        [Fact]
        public void AveragePreviewIsNotSavedAndNotCountedTwice()
        {
            Host host = World.Start("Fly");
            PlayerPrefs.SetFloat("AverageScore", 10);
            PlayerPrefs.SetInt("RoundNum", 4);
            host = World.Restart(host, "Fly");
            GameManager.Score = 20;
            // The preview gives (10 * 4 + 20) / 5 = 12 and holds it in memory only. Calling it
            // again gives 12 again rather than counting the 20 twice, and PlayerPrefs keep 10 and
            // 4.
            GameManager.CalAverageScore(false);
            Assert.Equal(12f, GameManager.AverageScore, 3);
            GameManager.CalAverageScore(false);
            Assert.Equal(10f, PlayerPrefs.GetFloat("AverageScore", 0));
            Assert.Equal(4, PlayerPrefs.GetInt("RoundNum", 0));

            // The saving call gives the same 12 and stores it, with the round count raised to 5.
            GameManager.CalAverageScore(true);
            Assert.Equal(12f, GameManager.AverageScore, 3);
            Assert.Equal(12f, PlayerPrefs.GetFloat("AverageScore", 0), 3);
            Assert.Equal(5, PlayerPrefs.GetInt("RoundNum", 0));
        }
    }
}
