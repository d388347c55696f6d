/*
 * Tests the moving world: the curved-world bend during a round, tunnel rings and ghost planes, the
 * follow camera, and the Runner and Test scenes. Round starts the Fly scene, waits for the menu,
 * starts a round and checks that the game is Gaming. Bend reads the current bend from the
 * curved-world controller. Ends scans the ring parent's active clones, checks their spacing and
 * the number of ghosts, and returns the farthest ring's z.
 */
using Fly;
using UnityEngine;
using VacuumShaders.CurvedWorld;
using Weltavex;
using Xunit;

namespace Tests
{
    public class WorldTests
    {
        private static Vector2 Bend()
        {
            return CurvedWorld_Controller.get.GetBend();
        }

        private static Host Round()
        {
            Host host = World.Start("Fly");
            // Three seconds to settle at the menu, then one second into the round.
            World.Run(host, "wait 3", "click Start", "wait 1");
            Assert.Equal(GameManager.GameStatusEnum.Gaming, GameManager.CurrStatus);
            return host;
        }

        [Fact]
        public void TheBendHoldsThenGlidesToANewOneAndChangesAtTheEnd()
        {
            Host host = Round();
            Vector2 b0 = Bend();
            World.Run(host, "wait 18");
            // The bend holds for at least the first 18 seconds of play.
            Assert.Equal(b0, Bend());
            World.Run(host, "wait 6");
            Vector2 mid = Bend();
            World.Run(host, "wait 7");
            Vector2 b1 = Bend();
            World.Run(host, "wait 8");
            // The glide ends by 31 seconds and the new bend then holds.
            Assert.Equal(b1, Bend());
            // The new bend lies within ±1 on x and ±2 on y, and the value at 24 seconds differs
            // from both ends.
            Assert.True(Mathf.Abs(b1.x) <= 1 && Mathf.Abs(b1.y) <= 2 && b1 != b0 && mid != b0 && mid != b1);
            // The distances add up only if mid lies on the straight segment from b0 to b1, so the
            // glide is a straight-line blend.
            Assert.Equal(Vector2.Distance(b0, b1), Vector2.Distance(b0, mid) + Vector2.Distance(mid, b1), 3);
            World.Run(host, "crash");
            Assert.NotEqual(b1, Bend());
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TunnelRingsAndGhostsComeAheadInTheThemeColourAndGoAtIdle()
        {
            Host host = Round();
            // The theme is switched in code mid-round, not from the menu.
            RenderManager.ChangeTheme(GameManager.ThemeEnum.Tunnel);
            World.Run(host, "wait 6");
            Transform rings = GameObject.Find("ringParent").transform;
            // The farthest ring sits 170 to 200 ahead of the plane, with one to three ghosts out.
            Assert.InRange(Ends(rings, 1, 3) - PlaneController.Instance.transform.position.z, 170, 200);
            // The ring material takes the theme colour scaled by 1.5.
            Assert.Equal(RenderManager.CurrColor * 1.5f, GameObject.Find("Tunnel").GetComponent<TunnelBackground>().ringMaterial.color);
            World.Run(host, "crash", "wait 6");
            Assert.Equal(GameManager.GameStatusEnum.Idle, GameManager.CurrStatus);
            // At Idle no ghost is active; this range is an absolute z, not measured from the
            // plane.
            Assert.InRange(Ends(rings, 0, 0), 150, 240);
        }

        // The farthest ring, all 30 apart and no more than 200 / 30 + 3 kept; checks the ghosts' count.
        private static float Ends(Transform rings, int ghostsMin, int ghostsMax)
        {
            // Starting at 0 means a ring behind z = 0 cannot lower the result.
            float max = 0;
            int ghosts = 0, kept = 0;
            for (int i = 0; i < rings.childCount; i++)
            {
                Transform t = rings.GetChild(i);
                if (t.gameObject.activeSelf && t.name == "Ring(Clone)")
                {
                    // Every ring sits on a multiple of 30 in z.
                    Assert.Equal(0, t.position.z % 30, 3);
                    max = Mathf.Max(max, t.position.z);
                    kept++;
                }
                ghosts += t.gameObject.activeSelf && t.name == "GhostPlane(Clone)" ? 1 : 0;
            }
            Assert.InRange(ghosts, ghostsMin, ghostsMax);
            // At least one ring is required, so the returned maximum comes from a real ring.
            Assert.InRange(kept, 1, 9);
            return max;
        }

        [Fact]
        public void TheCameraFollowsIsParentedAndShakesAtTheEndAndComesBack()
        {
            Host host = Round();
            World.Run(host, "wait 2");
            Transform rig = FollowCamera.Instance.transform, cam = Camera.main.transform, plane = PlaneController.Instance.transform;
            Vector3 local = cam.localPosition;
            // While the plane flies, the rig stays within two units of it.
            Assert.True(Vector3.Distance(rig.position, plane.position) < 2);
            World.Run(host, "crash", "wait 0.5");
            // After the crash, the rig is parented to the plane and the camera's local position is
            // shaken.
            Assert.Same(plane, rig.parent);
            Assert.NotEqual(local, cam.localPosition);
            World.Run(host, "wait 6");
            // Six seconds later the rig is unparented and the camera is back at its exact local
            // position.
            Assert.Null(rig.parent);
            Assert.Equal(local, cam.localPosition);
        }

        [Fact]
        public void RunnerChunksAndCarMoveAndAreRemovedBehindOrFallen()
        {
            Host host = World.Start("Runner");
            GameObject car = GameObject.Find("Car"), chunk0 = GameObject.Find("Chunk0"), chunk1 = GameObject.Find("Chunk1");
            World.Run(host, "wait 0.1");
            float carZ = car.transform.position.z;
            // The car starts 130 to 240 ahead.
            Assert.InRange(carZ, 130, 240);
            World.Run(host, "wait 9.4");
            // At 9.5 seconds chunk 0 is at -95, and the car has fallen more than 150 behind its
            // start.
            Assert.Equal(-95, chunk0.transform.position.z, 0);
            Assert.True(car.transform.position.z < carZ - 150);
            World.Run(host, "wait 1");
            // Destroyed objects compare equal to null, so this checks that chunk 0 has been
            // removed one second later.
            Assert.True(chunk0 == null);
            Assert.Equal(-45, chunk1.transform.position.z, 0);
            // Dropping the car below y = -10 removes it on the next frame, while chunk 1 stays.
            car.transform.position = new Vector3(0, -11, 0);
            World.Run(host, "wait 0.1");
            Assert.True(car == null && chunk1 != null);
        }

        [Fact]
        public void TestMovesForwardAndTest1PlaysItsSequence()
        {
            Host host = World.Start("Test");
            Transform test = GameObject.Find("Test").transform, box = GameObject.Find("Box").transform;
            // Execute returns the output logged during that wait, which the checks below match
            // against.
            string first = host.Execute("wait 2.1");
            Assert.Equal(100, box.localPosition.x, 3);
            Assert.Equal(33.6f, test.position.z, 0);
            // After the first 2.1 seconds, entry 0;2 has been logged and no entry starting with 1;
            // has.
            Assert.Contains("0;2", first);
            Assert.DoesNotContain("1;", first);
            string second = host.Execute("wait 4");
            // The second wait logs 1;6, and the box is back at x = 0.
            Assert.Contains("1;6", second);
            Assert.Equal(0, box.localPosition.x, 3);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
