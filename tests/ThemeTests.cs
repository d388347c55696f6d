/*
 * Tests the menu's theme swipes, the colour settings and the colour picker. Menu swipes wrap
 * around the selectable unlocked themes: left steps forward, right steps back, and EX is never
 * selectable. ThemeAdd and ThemeMinus clamp instead of wrapping. Colour choices are a bit mask of
 * eight seeds, from Red at bit 0 to White at bit 7, and the saturation and value ranges bound
 * every new colour.
 */
using Fly;
using UnityEngine;
using Weltavex;
using Xunit;

namespace Tests
{
    public class ThemeTests
    {
        [Fact]
        public void MenuSwipesStepThroughUnlockedThemesAndColourSettingsApply()
        {
            // Up to DeepSea unlocked: the menu has switched to it.
            Host host = T2.Menu(1211, false);
            Assert.Equal(GameManager.ThemeEnum.DeepSea, RenderManager.CurrTheme);
            // Traced from DeepSea: left wraps to Void, left goes on to Tunnel, right returns to
            // Void, right wraps back to DeepSea.
            GameManager.ThemeEnum[] steps = { GameManager.ThemeEnum.Void, GameManager.ThemeEnum.Tunnel, GameManager.ThemeEnum.Void, GameManager.ThemeEnum.DeepSea };
            string[] swipes = { "left", "left", "right", "right" };
            for (int i = 0; i < 4; i++)
            {
                World.Run(host, "swipe " + swipes[i]);
                Assert.Equal(steps[i], RenderManager.CurrTheme);
            }
            // Ending on DeepSea stores 2.
            Assert.Equal(2, PlayerPrefs.GetInt("Theme", 0));
            RenderManager render = RenderManager.Instance;
            // Only entry 2, the number DeepSea is stored under, has its background child and first
            // particle active.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(i == 2, render.backgroundArr[i].background.transform.GetChild(0).gameObject.activeSelf);
                Assert.Equal(i == 2, render.particleCFGArr[i].particleArr[0].gameObject.activeSelf);
            }

            Color before = RenderManager.CurrColor;
            World.Run(host, "click Color", "wait 1");
            Assert.NotEqual(before, RenderManager.CurrColor);

            World.Run(host, "click Setting", "wait 1", "click ColorSetting", "wait 1");
            // Turns the seeds off in bit order, Red (1) to White (128).
            foreach (string c in new[] { "Red", "Orange", "Yellow", "Green", "Cyan", "Blue", "Purple", "White" })
            {
                World.Run(host, "toggle " + c + " off");
            }
            // The last colour stays on.
            Assert.Equal(128, RenderManager.ColorEnable);
            Assert.True(ColorSettingWidget.Instance.whiteToggle.isOn);
            // Turning Blue back on adds bit 5 (32), giving 160. The slider positions are not the
            // stored values: min 0.2 stores 0.3 and max 0.5 stores 0.8.
            World.Run(host, "toggle Blue", "slide Saturation min 0.2", "slide Value max 0.5");
            Assert.Equal(160, RenderManager.ColorEnable);
            Assert.Equal(0.3f, RenderManager.SaturationLow, 3);
            Assert.Equal(0.8f, RenderManager.ValueHigh, 3);
            Assert.Equal(0.3f, PlayerPrefs.GetFloat("SaturationLow", 0), 3);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Theory]
        [InlineData(GameManager.ThemeEnum.Void, GameManager.ThemeEnum.Tunnel, GameManager.ThemeEnum.Void)]
        [InlineData(GameManager.ThemeEnum.DeepSea, GameManager.ThemeEnum.EX, GameManager.ThemeEnum.Tunnel)]
        [InlineData(GameManager.ThemeEnum.EX, GameManager.ThemeEnum.EX, GameManager.ThemeEnum.DeepSea)]
        [InlineData(GameManager.ThemeEnum.Null, GameManager.ThemeEnum.Null, GameManager.ThemeEnum.Null)]
        public void ThemeAddAndMinusStepWithinVoidToEX(GameManager.ThemeEnum theme, GameManager.ThemeEnum added, GameManager.ThemeEnum minus)
        {
            // Clamped at both ends: Void minus stays Void, EX plus stays EX, and Null maps to Null
            // both ways.
            Assert.Equal(added, theme.ThemeAdd());
            Assert.Equal(minus, theme.ThemeMinus());
        }

        [Theory]
        [InlineData(1200, 0, "left", GameManager.ThemeEnum.Void)]
        [InlineData(1216, 0, "right", GameManager.ThemeEnum.DeepSea)]
        [InlineData(1205, 1206, "left", GameManager.ThemeEnum.Void)]
        public void SwipesReachOnlyUnlockedSelectableThemesAndWaitForANewThemeSwitch(int lastKey, int pendingKey, string swipe, GameManager.ThemeEnum theme)
        {
            // 1216 opens EX, which is never shown: Void stays; a piece unlocked on the menu leaves
            // its theme switch pending until the next Idle.
            Host host = T2.Menu(lastKey, false);
            // A pendingKey of 0 is not a piece key, so no piece is unlocked by this call.
            PiecesManager.UnlockPiece(pendingKey.ToString());
            World.Run(host, "swipe " + swipe);
            Assert.Equal(theme, RenderManager.CurrTheme);
        }

        [Fact]
        public void NewColoursComeFromEnabledSeedsNeverTheSameTwiceWithinTheRanges()
        {
            T2.Menu(1200, false);
            // Setting the mask rebuilds the seed list from its set bits (1 | 32 gives 0 and 5) and
            // saves 33.
            RenderManager.ColorEnable = 1 | 32;
            Assert.Equal(new[] { 0, 5 }, RenderManager.CurrColorArr);
            Assert.Equal(33, PlayerPrefs.GetInt("ColorEnable", 0));
            // Equal low and high bounds pin the saturation and value of every pick.
            RenderManager.SaturationLow = RenderManager.SaturationHigh = 0.4f;
            RenderManager.ValueLow = RenderManager.ValueHigh = 0.8f;
            int last = -1;
            for (int i = 0; i < 6; i++)
            {
                Color c;
                int seed;
                RenderManager.GetNewColor(out c, out seed);
                // With two seeds and no repeats, the picks alternate between 0 and 5.
                Assert.True(seed != last && (seed == 0 || seed == 5));
                // Applying the pick must leave CurrColor exactly equal to it.
                RenderManager.RechangeColor(c, seed);
                Assert.Equal(c, RenderManager.CurrColor);
                Vector3 hsv = KUtils.RGBToHSV(c);
                Assert.Equal(0.4f, hsv.y, 3);
                Assert.Equal(0.8f, hsv.z, 3);
                last = seed;
            }
            // White alone: picked again and again, and it keeps its own (no) saturation.
            RenderManager.ColorEnable = 128;
            for (int i = 0; i < 2; i++)
            {
                // With a single seed, repeats are allowed.
                RenderManager.RechangeColor();
                Vector3 hsv = KUtils.RGBToHSV(RenderManager.CurrColor);
                Assert.Equal(0f, hsv.y, 3);
                Assert.Equal(0.8f, hsv.z, 3);
            }
        }
    }
}
