/*
 * Tests Zen mode: failing and paid purchases, video plays limited to three a day, and unlocking
 * Zen through the story's end or an owned purchase. A Zen round survives crashes and walls,
 * scoring passes and recentring the plane on a wall hit. The tests switch the purchase stub's
 * TestPaid and TestOwned and the advertisement stub's TestReady, then check the Zen flag,
 * PlayerPrefs, the game type and status, and the plane's position.
 */
using Fly;
using UnityEngine;
using UnityEngine.UI;
using Weltavex;
using Xunit;

namespace Tests
{
    public class ZenTests
    {
        [Fact]
        public void LockedPurchasesFailAPaidOneUnlocksAndZenRoundsSurviveHits()
        {
            Host host = T2.Menu(1200, false);
            // Buy, WX and ZFB each fail while TestPaid is unset, giving three identical toasts.
            World.Run(host, "click Zen", "wait 1", "click Buy", "wait 1", "click WX", "wait 1", "click ZFB", "wait 1");
            Assert.Equal(new[] { "Purchase failed: 1", "Purchase failed: 1", "Purchase failed: 1" }, AndroidToast.Shown);
            Assert.False(GameManager.ZenUnlockFlag);
            Assert.DoesNotContain("ZenWidget/Start", host.Show());

            // From here the next purchase succeeds, and the unlock is saved under ZenUnlockFlag.
            AndroidInAppPurchaseManager.TestPaid = true;
            World.Run(host, "click Buy", "wait 2", "click ZenWidget/Start", "wait 2");
            Assert.Equal(1, PlayerPrefs.GetInt("ZenUnlockFlag", 0));
            Assert.Equal(GameManager.GameTypeEnum.Zen, GameManager.CurrGameType);
            // In Zen a pass scores 1, and a crash leaves the round in Gaming.
            World.Run(host, "pass", "crash", "wait 1");
            Assert.Equal(GameManager.GameStatusEnum.Gaming, GameManager.CurrStatus);
            Assert.Equal(1, GameManager.Score);
            // Holding the vertical axis for half a second moves the plane off y = 0.
            World.Run(host, "axis 0 1", "wait 0.5", "axis 0 0");
            Transform plane = PlaneController.Instance.transform;
            Assert.NotEqual(0f, plane.position.y);
            // A wall hit puts the plane back at x = 0, y = 0 without ending the round.
            World.Run(host, "wall");
            Assert.Equal(new Vector2(0, 0), new Vector2(plane.position.x, plane.position.y));
            Assert.Equal(GameManager.GameStatusEnum.Gaming, GameManager.CurrStatus);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData(false, 0, 0, false, 3)]
        [InlineData(true, 0, 2, true, 3)]
        [InlineData(true, 0, 3, false, 3)]
        [InlineData(true, -1, 3, true, 1)]
        public void AVideoFliesZenOnceUpToThreeTimesADay(bool ad, int months, int watched, bool flies, int count)
        {
            T2.Video(1200, "Zen", ad, months, watched, "click Zen", "wait 1", "click Video", "wait 1");
            // Cases: with no ad there is no flight and the count ends at 3; two videos today lets
            // one more play (3); three today blocks it; three dated a month back resets the count,
            // and the new play counts as 1.
            Assert.Equal(flies, GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming);
            Assert.Equal(count, PlayerPrefs.GetInt("ZenVideoTime", 0));
            if (!flies)
            {
                Assert.Equal("No more videos today", ZenWidget.Instance.videoMask.GetComponentInChildren<Text>().text);
            }
        }

        [Theory]
        [InlineData(1220, false)]
        [InlineData(1200, true)]
        public void TheStorysEndOrAnOwnedPurchaseUnlocksZen(int lastKey, bool owned)
        {
            // The purchase is marked owned in before, so it is in place when the scene first
            // checks purchases.
            Host host = T2.Menu(lastKey, false, () =>
            {
                if (owned)
                {
                    AndroidInAppPurchaseManager.TestOwned.Add(ZenWidget.Purchase_ID);
                }
            });
            // Either all story pieces (1201 to 1220) or the owned purchase has set the flag by the
            // time the menu settles.
            Assert.True(GameManager.ZenUnlockFlag);
            World.Run(host, "click Zen", "wait 1");
            // With Zen unlocked, no Buy button is shown.
            Assert.DoesNotContain("[Buy", host.Show());
            World.Run(host, "click ZenWidget/Start", "wait 1");
            Assert.Equal(GameManager.GameTypeEnum.Zen, GameManager.CurrGameType);
            Assert.Equal(GameManager.GameStatusEnum.Gaming, GameManager.CurrStatus);
        }
    }
}
