/*
 * Drives the Splash scene frame by frame until the engine reports the Fly scene, then taps the
 * hint twice and checks the idle menu, the stored hint flag, and that the hint stays closed after
 * a restart that reads prefs back from the file.
 */
using Fly;
using UnityEngine;
using Weltavex;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsFlyAndSettlesInIdleWithTheHintClosedByATapAfterTwoSeconds()
        {
            Host host = World.Start("Splash");
            // The ten-second unscaled-time bound ends the loop if the scene never switches, so the
            // asserts below fail instead of the test hanging.
            while (EngineHost.CurrentScene != "Fly" && Time.unscaledTime < 10)
            {
                EngineHost.Step();
            }
            // A tap about one second in does not close the hint.
            World.Run(host, "wait 1", "click Hint", "wait 1");
            Assert.Contains("[HintWidget] [Hint \"", host.Show());
            // This tap comes about 2.5 seconds after the first wait began, and this one closes it.
            World.Run(host, "wait 0.5", "click Hint", "wait 1");
            string screen = host.Show();
            Assert.DoesNotContain("[HintWidget]", screen);
            Assert.Contains("[MainWidget] [MainWidget/Start]", screen);
            Assert.Contains("\"0.0KM\"", screen);
            Assert.Equal(GameManager.GameStatusEnum.Idle, GameManager.CurrStatus);
            Assert.Equal(1, PlayerPrefs.GetInt("HintShowFlag", 0));
            Assert.Empty(EngineHost.Exceptions);

            // Loads Fly directly, without Splash, so only the saved HintShowFlag can keep the hint
            // away.
            host = World.Restart(host, "Fly");
            World.Run(host, "wait 1");
            Assert.DoesNotContain("[HintWidget]", host.Show());
        }
    }
}
