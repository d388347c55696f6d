/*
 * Checks three things about obstacles: how each type lays out and moves its parts, how
 * CollisionContainer draws types and levels by weight and average score, and how a normal round
 * spaces groups of obstacles by distance and by beat. The first test spawns one of each type from
 * the pool and keeps them in _Spawned, which Part and Reaches read. Reaches advances the shared
 * engine, so its calls run in the order written and each starts where the one before stopped. The
 * level test samples draws in bulk and compares rounded shares.
 */
using System.Collections.Generic;
using System.Linq;
using Fly;
using UnityEngine;
using Weltavex;
using Xunit;

namespace Tests
{
    public class ObstacleTests
    {
        /// <summary>
        /// Size passed to Init. Most gap parts are expected at plus or minus this height.
        /// </summary>
        private const float H = 1.5f;

        /// <summary>
        /// Filled only by the placement test; Part cannot find anything until that test has run.
        /// </summary>
        private static Dictionary<string, PlaneCollision> _Spawned;

        // "Type/part/path" of a spawned obstacle.
        private static Transform Part(string path)
        {
            // Only the first slash splits the path. A path without one makes IndexOf return -1,
            // and Substring then throws.
            int slash = path.IndexOf('/');
            return _Spawned[path.Substring(0, slash)].transform.Find(path.Substring(slash + 1));
        }

        // Steps frames until the part reaches y, for at most the given seconds.
        private static bool Reaches(string path, float y, float seconds)
        {
            // Each pass steps one frame counted as 1/30 second, so at most seconds * 30 frames
            // run. The loop stops early once the part is within 0.001 of y.
            for (float t = 0; t < seconds && Mathf.Abs(Part(path).localPosition.y - y) > 0.001f; t += 1 / 30f)
            {
                EngineHost.Step();
            }
            // The check is repeated after the loop so that a part arriving on the last frame still
            // counts.
            return Mathf.Abs(Part(path).localPosition.y - y) <= 0.001f;
        }

        [Fact]
        public void EachTypePlacesAndMovesItsPartsForTheOpening()
        {
            World.Run(World.Start("Fly"), "wait 3");
            _Spawned = new Dictionary<string, PlaneCollision>();
            float z = PlaneController.Instance.transform.position.z + 100;
            for (int i = 0; i < FlyObstacles.Types.Length; i++)
            {
                // Each type is spawned at x 3, y 4, a hundred units ahead of the plane. Air is
                // expected to disregard that position.
                PlaneCollision c = KPool.Spawn(CollisionContainer.Instance.collisionArr[i].normal, new Vector3(3, 4, z), Quaternion.identity);
                c.rotateSpeed = 10;
                c.Init(2, H, 3.7f);
                _Spawned[FlyObstacles.Types[i]] = c;
            }
            string[] parts = { "GapNormal/Top", "GapNormal/Bottom", "GapClosing/Top", "GapClosing/Bottom", "GapCross/TopLeft",
                "GapCross/BottomRight", "GapDouble/Middle", "GapDouble/Top", "GapDouble/Bottom", "HoleRect/Side0/Piece",
                "HoleRect/Side1/Piece", "HoleClosing/Side0/Piece", "HoleClosing/Side1/Piece", "LaserRect/Side3/Beam",
                "WaveUnit/Top", "WaveUnit/Bottom" };
            // ys[i] is the local y expected for parts[i], so both arrays must keep the same length
            // and order.
            float[] ys = { H, -H, 5, -5, H, -H, H, 3, -3, 25, 22, 27.5f, 24.5f, 3.5f, 2, -2 };
            for (int i = 0; i < parts.Length; i++)
            {
                Assert.Equal(ys[i], Part(parts[i]).localPosition.y, 4);
            }
            Assert.Equal(new Vector3(H, H, 1), Part("HoleRound/Hole").localScale);
            Assert.Equal(Vector3.one * H, Part("LaserFixed/Laser").localScale);
            Assert.Equal(new Vector3(7.5f, 1, 0.5f), Part("LaserRect/Side3/Beam").localScale);
            Assert.Equal(0.03f, Part("Roller/Pedestal").localPosition.magnitude, 4);
            // Air is expected on the axis with its own turn speed of 4, replacing the position and
            // the speed of 10 set above.
            Assert.Equal(new Vector3(0, 0, z), _Spawned["Air"].transform.position);
            Assert.Equal(4, _Spawned["Air"].rotateSpeed, 4);
            Transform rock = Part("Flow/Rock");
            // The rock gets a uniform size between 1 and 2 in x and y.
            Assert.InRange(rock.localScale.x, 1, 2);
            Assert.Equal(rock.localScale.x, rock.localScale.y);
            // The cross and the double start on a timer, the closing ones as the plane nears.
            Assert.True(Reaches("GapCross/TopLeft", 0, 6));
            // The cross ends with both halves level at y 0, one at -H and the other at H in x.
            Assert.Equal(new[] { -H, H }, new[] { Part("GapCross/TopLeft").localPosition.x, Part("GapCross/BottomRight").localPosition.x });
            // The closing gap gets up to 30 seconds to start as the plane nears and to close to a
            // tenth of H. The bottom then needs only 0.1 seconds because it moves with the top.
            // The && stops at the first failure, so no further frames are stepped after it.
            Assert.True(Reaches("GapDouble/Middle", -H, 4) && Reaches("GapClosing/Top", H * 0.1f, 30) && Reaches("GapClosing/Bottom", -H * 0.1f, 0.1f));
            // Both hole pieces end 3.7 below their opening places (27.5 - 23.8 and 24.5 - 20.8),
            // the same 3.7 that was passed to Init.
            Assert.True(Reaches("HoleClosing/Side0/Piece", 23.8f, 0.1f) && Reaches("HoleClosing/Side1/Piece", 20.8f, 0.1f));
            // A squared distance above zero and at most 8 means the rock has moved off the centre
            // but stays within about 2.83 units of it.
            Assert.InRange(rock.localPosition.x * rock.localPosition.x + rock.localPosition.y * rock.localPosition.y, 0.0001f, 8);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void DrawsFollowTheRunningWeightsAndLevelsOpenWithTheAverage()
        {
            World.Run(World.Start("Fly"), "wait 1");
            CollisionContainer box = CollisionContainer.Instance;
            CollisionContainer.CollisionLevel[] levels = box.collisionLevelArr;
            // With the touch guide shown, RefreshLevel is expected to pick the first level.
            GameManager.ShowTouchGuide = true;
            box.RefreshLevel();
            Assert.Same(levels[0], CollisionContainer.CurrLevel);
            int[] counts = new int[13];
            for (int i = 0; i < 4000; i++)
            {
                counts[box.GetCollision(false).codeName]++;
                PlaneCollision thick = box.GetCollision(true);
                // Thick draws have thickness 3 only for types 0 and 5 and 1 for all others, while
                // GetLast(true) always returns thickness 3.
                Assert.Equal(thick.codeName == 0 || thick.codeName == 5 ? 3 : 1, thick.thickness);
                Assert.Equal(3, box.GetLast(true).thickness);
            }
            // Running totals 3, 5, 7, 8 over types 0, 5, 4, 10.
            Assert.Equal(new[] { 1500, 1000, 1000, 500 }, new[] { counts[0], counts[5], counts[4], counts[10] }.Select(c => (int)Mathf.Round(c / 250f) * 250));
            GameManager.ShowTouchGuide = false;
            // Without the guide and at the starting average, only levels 0 and 1 come up. An
            // average of 6 adds levels 2 and 3, and marking level 1 as not spawned in the current
            // theme removes it.
            Assert.Equal(new[] { 0, 1 }, Drawn(levels));
            GameManager.AverageScore = 6;
            box.RefreshLevelList();
            Assert.Equal(new[] { 0, 1, 2, 3 }, Drawn(levels));
            levels[1].notSpawnTheme = RenderManager.CurrTheme;
            box.RefreshLevelList();
            Assert.Equal(new[] { 0, 2, 3 }, Drawn(levels));
            // Level 3 is reached by repeated random draws, which Drawn has just shown can pick it.
            while (CollisionContainer.CurrLevel != levels[3])
            {
                box.RefreshLevel();
            }
            // Its last pool is empty: the last of a group comes from the regular pool.
            Assert.Contains(box.GetLast(false).codeName, new[] { 9, 11, 12 });
            Assert.InRange(CollisionContainer.GetSpawnDistance(), 40, 70);
        }

        /// <summary>
        /// Refreshes the level 400 times and returns the sorted distinct indices of the levels
        /// drawn. A current level that is not in the array shows as -1.
        /// </summary>
        private static int[] Drawn(CollisionContainer.CollisionLevel[] levels)
        {
            SortedSet<int> drawn = new SortedSet<int>();
            for (int i = 0; i < 400; i++)
            {
                CollisionContainer.Instance.RefreshLevel();
                drawn.Add(System.Array.IndexOf(levels, CollisionContainer.CurrLevel));
            }
            return drawn.ToArray();
        }

        [Fact]
        public void ObstaclesComeInGroupsOnBeatsAtTheLevelDistances()
        {
            Host host = World.Start("Fly");
            World.Run(host, "wait 3");
            // Not the touch guide's round, whose first obstacles have places of their own.
            InputManager.InputType = InputManager.inputTypeEnum.Gyro;
            // Start z and speed are read before Start, so that (z - z0) / speed gives the travel
            // time from the start.
            float z0 = PlaneController.Instance.transform.position.z, speed = PlaneController.Instance.gameZSpeed;
            World.Run(host, "click Start");
            Assert.False(GameManager.ShowTouchGuide);
            SortedDictionary<int, float[]> seen = new SortedDictionary<int, float[]>();
            HashSet<bool> sides = new HashSet<bool>();
            for (int s = 0; s < 60; s++)
            {
                World.Run(host, "wait 1");
                foreach (PlaneCollision c in CollisionSpawner.spawnList)
                {
                    // Names are split on both ';' and ':'. Field 1 is read as the obstacle's place
                    // in its group, and field 3 as a time compared with the track position.
                    string[] name = c.name.Split(';', ':');
                    // Each id is recorded once, at the first one-second sample that finds it.
                    if (!seen.ContainsKey(c.id))
                    {
                        seen[c.id] = new[] { c.transform.position.z, float.Parse(name[1]), float.Parse(name[3]) };
                        // A still obstacle is shifted along its own turned up axis, to either side.
                        if (c.rotateSpeed == 0)
                        {
                            Vector3 p = c.transform.position;
                            float angle = c.transform.eulerAngles.z * Mathf.Deg2Rad;
                            // Projecting the position onto the turned x axis (cos, sin) must give
                            // 0, so the whole offset lies along the turned y axis. The sign of
                            // that y component records the side.
                            Assert.Equal(0, p.x * Mathf.Cos(angle) + p.y * Mathf.Sin(angle), 3);
                            sides.Add(p.y * Mathf.Cos(angle) - p.x * Mathf.Sin(angle) > 0);
                        }
                    }
                }
            }
            int boundaries = 0;
            // Ids must run 0, 1, 2 and so on, because seen[i - 1] and seen[i] are read by key; a
            // skipped id throws.
            for (int i = 1; i < seen.Count; i++)
            {
                float[] a = seen[i - 1], b = seen[i];
                // The travel time since the start, wrapped by the track length, must be within 0.1
                // of the time in the name.
                Assert.InRange((b[0] - z0) / speed % FlyWorld.TrackLength - b[2], -0.1f, 0.1f);
                // Place 0 starts a new group. The finished group held 5 to 8 obstacles, and the
                // gap before it is at least 240 the first time and at least 90 after that. Within
                // a group the places rise by one, and obstacles are 40 to 85 apart.
                if (b[1] == 0)
                {
                    Assert.InRange(a[1] + 1, 5, 8);
                    Assert.True(b[0] - a[0] >= (boundaries++ == 0 ? 240 : 90));
                }
                else
                {
                    Assert.Equal(a[1] + 1, b[1]);
                    Assert.InRange(b[0] - a[0], 40, 85);
                }
            }
            Assert.True(boundaries >= 2);
            // Still obstacles must have appeared on both sides.
            Assert.Equal(2, sides.Count);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
