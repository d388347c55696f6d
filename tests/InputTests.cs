/*
 * Drives the running game through a host with scripted commands and checks what InputManager makes
 * of finger, tilt, stick and axis input. SecondRound plays one round and crashes it, then writes
 * the chosen mode, touch flag, inversion and sensitivity, so that the next Start reads them. The
 * first two tests build on it. The last theory calls the two finger formulas directly, without
 * playing a round.
 */
using Fly;
using UnityEngine;
using Weltavex;
using Xunit;
using Mode = Weltavex.InputManager.inputTypeEnum;

namespace Tests
{
    public class InputTests
    {
        /// <summary>
        /// A first touch round marks the touch guide as seen, so the second one, started with
        /// these settings, takes the player's input.
        /// </summary>
        private static Host SecondRound(bool mobile, Mode mode, bool secure, bool inverse, float sensitivity)
        {
            Host host = World.Start("Fly", mobile);
            // Settings are written after the crash and before the second Start, so the round under
            // test begins with them already in place.
            World.Run(host, "wait 1", "click Start", "crash", "wait 5");
            InputManager.InputType = mode;
            InputManager.SecureTouchFlag = secure;
            InputManager.YInverse = inverse;
            InputManager.Sensitivity = sensitivity;
            World.Run(host, "click Start");
            Assert.Equal(GameManager.GameStatusEnum.Gaming, GameManager.CurrStatus);
            return host;
        }

        [Fact]
        public void TwoFingersOnMobileLiftAndRollThePlaneUntilLifted()
        {
            Host host = SecondRound(true, Mode.Touch, true, false, 0.375f);
            Transform plane = PlaneController.Instance.transform;
            // Two fingers at equal heights are expected to lift the plane without rolling it. At
            // unequal heights it rolls between 10 and 90 degrees.
            World.Run(host, "touch 250 250", "wait 0.5");
            Assert.True(plane.position.y > 1);
            Assert.Equal(0f, plane.eulerAngles.z, 1);
            World.Run(host, "touch 150 -150", "wait 0.3");
            Assert.InRange(plane.eulerAngles.z, 10f, 90f);
            World.Run(host, "lift");
            // Lifting every finger is expected to reset the input to zero rather than keep the
            // last value.
            Assert.Equal(Vector2.zero, InputManager.InputData);
            Assert.Empty(EngineHost.Exceptions);
        }

        /// <summary>
        /// The rows fit a scale of Mathf.Lerp(0.7, 1.5, sensitivity). At 0.375 the scale is 1, so
        /// the stick gives 0.5. At 0 it is 0.7, so the gyro's 0.6 and 0.3 become 0.42 and,
        /// inverted, -0.21. At 1 it is 1.5, so the desktop axis 0.5, -1 gives 0.75 and, inverted,
        /// 1.5.
        /// </summary>
        [Theory]
        [InlineData(true, Mode.Touch, true, false, 0.375f, "touch 100 100", 0f, -0.168f)]
        [InlineData(true, Mode.Touch, false, true, 0.375f, "touch 100 100", 0f, -0.3175f)]
        [InlineData(true, Mode.Touch, false, false, 1f, "touch 100 100", 0f, 0.476f)]
        [InlineData(true, Mode.Gyro, true, false, 0.375f, "tilt 10 -20", 0.6f, 0.3f)]
        [InlineData(true, Mode.Gyro, true, true, 0f, "tilt 10 -20", 0.42f, -0.21f)]
        [InlineData(true, Mode.Stick, true, false, 0.375f, "touch 50 0", 0f, 0.5f)]
        [InlineData(true, Mode.Stick, true, true, 0.375f, "touch 50 0", 0f, -0.5f)]
        [InlineData(false, Mode.Touch, true, true, 1f, "axis 0.5 -1", 0.75f, 1.5f)]
        public void EachModeGivesInputWithItsSensitivityAndInversion(bool mobile, Mode mode, bool secure, bool inverse,
            float sensitivity, string command, float x, float y)
        {
            Host host = SecondRound(mobile, mode, secure, inverse, sensitivity);
            World.Run(host, command, "wait 1");
            Assert.Equal(x, InputManager.InputData.x, 2);
            Assert.Equal(y, InputManager.InputData.y, 2);
        }

        /// <summary>
        /// The rows fit this rule: each finger is clamped to -1..1 half heights, roll is the left
        /// minus the right, and lift is their mean, negated when inverted. Row two clamps 3 to 1,
        /// giving roll 1 - 0 = 1 and lift 0.5.
        /// </summary>
        [Theory]
        [InlineData(false, 0.5f, -0.5f, true, false, -1f, 0f)]
        [InlineData(false, 3f, 0f, false, false, 1f, 0.5f)]
        [InlineData(false, 0.4f, 0.2f, false, true, 0.2f, -0.3f)]
        [InlineData(true, -0.8f, 0.8f, false, false, -1f, 0f)]
        [InlineData(true, -3f, -3f, false, false, 0f, -1f)]
        [InlineData(true, 0.4f, 0.2f, true, true, -0.2f, -0.3f)]
        public void FingerHeightsGiveRollAndLiftClampedInvertedAndInFingerOrder(bool noMid, float y0, float y1,
            bool swapped, bool inverse, float x, float y)
        {
            World.Start("Fly", true);
            InputManager.YInverse = inverse;
            // Without a middle, heights are measured from zero and TouchInputCalNoMid is used.
            float mid = noMid ? 0 : InputManager.YMiddle;
            Vector2 left = new Vector2(100, mid + y0 * InputManager.YHalf);
            Vector2 right = new Vector2(1000, mid + y1 * InputManager.YHalf);
            // Swapping only the x coordinates puts each height on the other side of the screen,
            // which negates the roll, as in the first row's -1.
            if (swapped)
            {
                float leftX = left.x;
                left.x = right.x;
                right.x = leftX;
            }
            Vector2 input = noMid ? InputManager.TouchInputCalNoMid(left, right) : InputManager.TouchInputCal(left, right);
            Assert.Equal(x, input.x, 3);
            Assert.Equal(y, input.y, 3);
        }
    }
}
