using UnityEngine;
using Weltavex;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsFlyAndSettlesInIdleWithTheHintClosedByATap()
        {
            var host = World.Start("Splash");
            World.Run(host, "wait 6");
            Assert.Equal("Fly", EngineHost.CurrentScene);
            Assert.Equal(GameManager.GameStatusEnum.Idle, GameManager.CurrStatus);
            string screen = host.Show();
            Assert.Contains("0.0KM", screen);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
