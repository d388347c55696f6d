/*
 * Tests the story: texts that end obstacle groups and unlock pieces, theme switching on the menu,
 * the credits run, the book and its video unlocks. T2 builds a seeded menu with chosen pieces
 * unlocked before the first frame, and can then start a round or set the video-ad state. WaitFor
 * polls a condition while frames pass. Each test drives the host with command strings, then checks
 * the game's static state, PlayerPrefs and the recorded analytics events. Every helper calls
 * World.Start, so each call begins in a freshly reset world.
 */
using System.IO;
using Fly;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Advertisements;
using Weltavex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shared setup for the story, theme and Zen tests; a later call replaces the world that an
    /// earlier host ran in.
    /// </summary>
    internal static class T2
    {
        /// <summary>
        /// The Fly scene settled at its menu, the hint seen, seeded; pieces 1201 to lastKey are
        /// unlocked (and before is run) ahead of the first frame.
        /// </summary>
        public static Host Menu(int lastKey, bool sureText, System.Action before = null)
        {
            Host host = World.Start("Fly");
            // Seeding after the world is built and before any frame runs makes the game's random
            // draws repeat from run to run.
            Random.InitState(1);
            // With the flag stored, the hint does not open over the menu (see StartTests).
            PlayerPrefs.SetInt("HintShowFlag", 1);
            // Only Round passes true; every other caller starts this count at 0.
            PlayerPrefs.SetInt("CurrNoGuaranteeCount", sureText ? 5 : 0);
            // A lastKey of 1200 unlocks nothing; 1205 unlocks 1201 to 1205.
            for (int key = 1201; key <= lastKey; key++)
            {
                PiecesManager.UnlockPiece(key.ToString());
            }
            if (before != null)
            {
                // Runs after the unlocks but ahead of the first frame, so the scene starts with
                // whatever it sets, such as an owned purchase in ZenTests.
                before();
            }
            // The menu settles in these three seconds, including a switch to a newly opened theme
            // (1211 lands on DeepSea in ThemeTests).
            World.Run(host, "wait 3");
            return host;
        }

        /// <summary>
        /// A Normal round, pieces up to lastKey unlocked, the next group sure to end in a text.
        /// </summary>
        public static Host Round(int lastKey)
        {
            Host host = Menu(lastKey, true);
            World.Run(host, "click Start");
            return host;
        }

        /// <summary>
        /// Lets frames pass, a tenth of a second at a time, until the condition holds (true) or
        /// the seconds run out (false).
        /// </summary>
        public static bool WaitFor(Host host, System.Func<bool> done, float seconds)
        {
            // Summing 0.1f drifts slightly, so the number of 0.1-second waits can be one off from
            // seconds × 10; 40 seconds gives about 400.
            for (float t = 0; t < seconds; t += 0.1f)
            {
                if (done())
                {
                    return true;
                }
                World.Run(host, "wait 0.1");
            }
            // One last check after the final wait, so a condition met on that step still counts.
            return done();
        }

        /// <summary>
        /// The menu with pieces up to lastKey, an ad ready or not and `watched` videos of the
        /// widget's key (Piece, Zen) saved `months` months from now; then the commands.
        /// </summary>
        public static void Video(int lastKey, string key, bool ad, int months, int watched, params string[] commands)
        {
            Host host = Menu(lastKey, false);
            // Decides whether an ad is available when Video is clicked.
            Advertisement.TestReady = ad;
            // Stored as DateTime ticks. The theories pair a date one month back with a saved count
            // that then no longer blocks a video; today's date with the count at its limit does
            // block.
            PlayerPrefs.SetString(key + "VideoTrick", System.DateTime.Now.AddMonths(months).Ticks.ToString());
            PlayerPrefs.SetInt(key + "VideoTime", watched);
            World.Run(host, commands);
        }
    }

    public class StoryTests
    {
        [Fact]
        public void FirstGroupEndsInATextThatUnlocksItsPieceErasesChangesColourAndIsSaved()
        {
            // Nothing unlocked, so 1201 is the only piece the first text can carry.
            Host host = T2.Menu(1200, false);
            // With the file gone, the final check on its contents passes only if this run writes
            // the unlock.
            if (File.Exists(PlayerPrefs.FilePath))
            {
                File.Delete(PlayerPrefs.FilePath);
            }
            World.Run(host, "click Start");
            Assert.True(T2.WaitFor(host, () => host.Show().Contains("text \"Piece 1201\""), 40));
            // Forced while no piece is unlocked: the first group (5 to 7 obstacles) ends in it.
            Assert.InRange(CollisionSpawner.spawnList.Count, 5, 7);
            // The unlock is checked only after the text has shown; the 10-second bound covers any
            // delay between the two.
            Assert.True(T2.WaitFor(host, () => PiecesManager.IsPieceUnlocked("1201"), 10));
            // Taken while the text shows; the colour has changed by the time the text is gone.
            Color before = RenderManager.CurrColor;
            Assert.Contains("text \"Piece 1201\"", host.Show());
            // The trailing False marks an unlock from a round; the book's video unlock records
            // True.
            Assert.Contains("Progression:Complete:piece:1201:False", GameAnalytics.Recorded);
            World.Run(host, "wait 4");
            Assert.DoesNotContain("text \"", host.Show());
            Assert.NotEqual(before, RenderManager.CurrColor);
            // With no pieces left to place, the round ends on the crash; ten seconds later the
            // unlock is in the saved file.
            World.Run(host, "crash", "wait 10");
            Assert.Equal(GameManager.GameStatusEnum.Idle, GameManager.CurrStatus);
            Assert.Contains("1201_IsUnlocked", File.ReadAllText(PlayerPrefs.FilePath));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ANewlyOpenedThemeIsSwitchedToBackOnTheMenu()
        {
            // With 1201 to 1205 unlocked, the round's text unlocks 1206, which opens Tunnel.
            Host host = T2.Round(1205);
            Assert.True(T2.WaitFor(host, () => PiecesManager.IsPieceUnlocked("1206"), 40));
            World.Run(host, "crash");
            Assert.True(T2.WaitFor(host, () => GameManager.CurrStatus == GameManager.GameStatusEnum.Idle, 10));
            // The round ended on Void, and the switch has not happened yet when Idle begins.
            Assert.Equal(GameManager.ThemeEnum.Void, RenderManager.CurrTheme);
            World.Run(host, "wait 1.5");
            Assert.Equal(GameManager.ThemeEnum.Tunnel, RenderManager.CurrTheme);
            // Tunnel is stored as 1; DeepSea is stored as 2 in ThemeTests.
            Assert.Equal(1, PlayerPrefs.GetInt("Theme", 0));
        }

        [Fact]
        public void TheLastPieceTurnsTheRoundIntoTheCreditsRunThatEndsItself()
        {
            // The text after 1219 unlocks 1220, the last piece, and that unlock turns the round
            // into About.
            Host host = T2.Round(1219);
            Assert.True(T2.WaitFor(host, () => PiecesManager.IsPieceUnlocked("1220"), 40));
            Assert.Equal(GameManager.GameTypeEnum.About, GameManager.CurrGameType);
            // The obstacle count at the switch; it must not grow during the credits.
            int obstacles = CollisionSpawner.spawnList.Count;
            Assert.True(T2.WaitFor(host, () => host.Show().Contains("text \"Credits, line 1\""), 15));
            // No crash command is sent, so the round has to end by itself within 60 seconds.
            Assert.True(T2.WaitFor(host, () => GameManager.CurrStatus != GameManager.GameStatusEnum.Gaming, 60));
            Assert.Equal(obstacles, CollisionSpawner.spawnList.Count);
            // Events are joined so that a substring can match any one of them.
            Assert.Contains(":About score", string.Join(",", GameAnalytics.Recorded));
        }

        [Fact]
        public void BookOpensOnAnUnreadPieceTurnsPagesByBookmarkSwipeAndVideoThenClosesToTheMenu()
        {
            // With no piece unlocked, the menu has no Book button.
            Host host = T2.Menu(1200, false);
            Assert.DoesNotContain("[Book]", host.Show());
            // A second world, now with 1201 to 1206 unlocked and none of them yet read in the
            // book.
            host = T2.Menu(1206, false);
            Advertisement.TestReady = true;
            Assert.True(MainWidget.Instance.bookParticle.isPlaying);
            World.Run(host, "click Book", "wait 1");
            // On Void, whose piece is unread, though the menu shows Tunnel.
            Assert.Equal(GameManager.ThemeEnum.Tunnel, RenderManager.CurrTheme);
            Assert.Equal("Piece 1201", BookWidget.Instance.summaryText.text);
            // With the book open on Void, the four bookmarks' alphas fall from 1 to 0 down the
            // list.
            float[] alphas = { 1, 0.5f, 0.2f, 0 };
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(alphas[i], BookWidget.Instance.bookmarkCGList[i].alpha);
            }
            // Swiping left turns to the next piece and marks it read, and only that piece.
            World.Run(host, "swipe left", "wait 1");
            Assert.Equal("Piece 1202", BookWidget.Instance.summaryText.text);
            Assert.False(PiecesManager.IsPieceUnread("1202"));
            Assert.True(PiecesManager.IsPieceUnread("1203"));
            // The Tunnel bookmark jumps to 1206, the piece that opened Tunnel.
            World.Run(host, "click BookmarkTunnel", "wait 1.5");
            Assert.Equal("Piece 1206", BookWidget.Instance.summaryText.text);
            // The first two videos unlock 1207 and 1208 and the book turns to each; the third is
            // refused, so 1209 stays locked.
            World.Run(host, "click Video", "wait 1", "click Video", "wait 1", "click Video", "wait 1");
            Assert.Equal("Piece 1208", BookWidget.Instance.summaryText.text);
            Assert.Contains("Progression:Complete:piece:1208:True", GameAnalytics.Recorded);
            Assert.False(PiecesManager.IsPieceUnlocked("1209"));
            Assert.Contains("[BookWidget/Video \"No more videos today\"]", host.Show());
            // Closing the book returns the menu as the current widget.
            World.Run(host, "click BookWidget/Close", "wait 1");
            Assert.Contains("[MainWidget]", host.Show());
            Assert.Equal(UIManager.WidgetEnum.main, UIManager.CurrWidget);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData(false, 0, 0, false, "No more videos today")]
        [InlineData(true, 0, 2, false, "No more videos today")]
        [InlineData(true, -1, 2, true, "Watch a video to unlock a piece")]
        public void BookVideoUnlocksTwoPiecesADayAndNoneWithoutAnAd(bool ad, int months, int watched, bool unlocks, string label)
        {
            // The piece a video unlocks opens the next theme: the book turns to it.
            T2.Video(1205, "Piece", ad, months, watched, "click Book", "wait 1", "click Video", "wait 2");
            // Cases: no ad unlocks nothing; an ad with two videos counted today unlocks nothing;
            // an ad with the same count dated a month back unlocks 1206.
            Assert.Equal(unlocks, PiecesManager.IsPieceUnlocked("1206"));
            Assert.Equal(unlocks ? "Piece 1206" : "Piece 1201", BookWidget.Instance.summaryText.text);
            Assert.Equal(label, BookWidget.Instance.videoButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void PiecesUnlockInTheirOrderOnceAndFlagANewFurthestTheme()
        {
            // The Test scene gives a fresh world without the menu running, so only direct calls
            // change the pieces.
            World.Start("Test");
            // Pieces can be unlocked out of order; 1216 opens EX, a new furthest theme, which
            // raises the flag.
            Assert.True(PiecesManager.UnlockPiece("1216"));
            Assert.True(PiecesManager.NewThemeUnlockFlag);
            PiecesManager.NewThemeUnlockFlag = false;
            // 1206 opens Tunnel, which lies below EX, so the flag stays down (checked below).
            Assert.True(PiecesManager.UnlockPiece("1206"));
            // A text met again, and the credits' texts, unlock nothing.
            Assert.False(PiecesManager.UnlockPiece("1206"));
            Assert.False(PiecesManager.UnlockPiece("about1"));
            Assert.Equal(GameManager.ThemeEnum.EX, PiecesManager.LastUnlockedTheme);
            Assert.False(PiecesManager.NewThemeUnlockFlag);
            // GetLocked gives the lowest piece still locked, even with higher ones unlocked.
            Assert.Equal("1201", PiecesManager.GetLocked().Key);
        }
    }
}
