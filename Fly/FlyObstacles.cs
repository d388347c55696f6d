/*
 * Builds one prefab per name in Types, each a root with its parts, a Channel trigger and the
 * matching PlaneCollision subclass, and groups them into level pools. In Make, a case creates its
 * parts or sides, Finish adds the Channel and the component, the case fills the component's
 * fields, and Set records the collision type and shape. MakeAll calls Make in Types order, so an
 * obstacle's position in the returned array, its codeName and the indices used in Levels all name
 * the same entry. Pool turns each level's weights into running totals.
 */
using System.Collections.Generic;
using UnityEngine;
using Weltavex;

namespace Fly
{
    /// <summary>
    /// The obstacle prefabs of the Fly scene and the CollisionContainer's level pools. Each
    /// obstacle root holds its PlaneCollision; its opening is the trigger named Channel, and its
    /// body colliders sit two levels below the root (root/part/collider), where PlaneTrigger looks
    /// for the obstacle's code.
    /// </summary>
    public static class FlyObstacles
    {
        /// <summary>
        /// The order matters: an entry's index becomes its codeName in MakeAll and is what the
        /// index arrays in Levels point at, so inserting or reordering names shifts every pool; for
        /// example index 10 is WaveUnit and 12 is Flow.
        /// </summary>
        public static readonly string[] Types =
        {
            "GapNormal", "GapClosing", "GapCross", "GapDouble", "HoleRect", "HoleRound", "HoleClosing",
            "LaserFixed", "LaserRect", "Roller", "WaveUnit", "Air", "Flow"
        };

        /// <summary>
        /// Returns one CollisionData per entry of Types, in the same order; every entry has a
        /// normal prefab of thickness 1, and only GapNormal and HoleRound also get a thicken prefab
        /// of thickness 3, built from a second, separate root.
        /// </summary>
        public static CollisionContainer.CollisionData[] MakeAll()
        {
            List<CollisionContainer.CollisionData> list = new List<CollisionContainer.CollisionData>();
            for (int i = 0; i < Types.Length; i++)
            {
                CollisionContainer.CollisionData data = new CollisionContainer.CollisionData();
                data.normal = Make(Types[i], i, 1f);
                // Two types have a thicker variant for the difficult draws.
                if (i == 0 || i == 5)
                {
                    // The thick variant keeps the same code i, so both variants report the same
                    // codeName; only the object name differs, for example GapNormalThick.
                    data.thicken = Make(Types[i], i, 3f);
                    data.thicken.name = Types[i] + "Thick";
                }
                list.Add(data);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds a complete obstacle for one name from Types. A name with no case leaves pc null,
        /// so the codeName assignment at the end throws NullReferenceException after the root has
        /// already been created.
        /// </summary>
        public static PlaneCollision Make(string type, int code, float thickness)
        {
            GameObject root = EngineHost.CreatePrefab(type);
            PlaneCollision pc = null;
            switch (type)
            {
                case "GapNormal":
                {
                    // Parts are offset (0, y, 0) from the root: here the two jaws start 3 above
                    // and 3 below the centre, 6 apart, while GapClosing and GapDouble use 5 and
                    // -5.
                    Transform top = Part(root, "Top", 3), bottom = Part(root, "Bottom", -3);
                    GapNormal c = Finish<GapNormal>(root);
                    c.top = top;
                    c.bottom = bottom;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Gap, PlaneCollision.collisionShapeEnum.Rect);
                    // Among the gap types only GapNormal sets a rotateType; the others keep
                    // whatever PlaneCollision defaults to.
                    pc.rotateType = PlaneCollision.rotateTypeEnum.Rotate;
                    break;
                }
                case "GapClosing":
                {
                    Transform top = Part(root, "Top", 5), bottom = Part(root, "Bottom", -5);
                    GapClosing c = Finish<GapClosing>(root);
                    c.top = top;
                    c.bottom = bottom;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Gap, PlaneCollision.collisionShapeEnum.Rect);
                    break;
                }
                case "GapCross":
                {
                    Transform tl = Part(root, "TopLeft", 3), tr = Part(root, "TopRight", 3);
                    Transform bl = Part(root, "BottomLeft", -3), br = Part(root, "BottomRight", -3);
                    GapCross c = Finish<GapCross>(root);
                    c.topLeft = tl;
                    c.topRight = tr;
                    c.bottomLeft = bl;
                    c.bottomRight = br;
                    c.moveDuration = 1f;
                    c.stayDuration = 0.5f;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Gap, PlaneCollision.collisionShapeEnum.Rect);
                    break;
                }
                case "GapDouble":
                {
                    Transform top = Part(root, "Top", 5), middle = Part(root, "Middle", 0), bottom = Part(root, "Bottom", -5);
                    GapDouble c = Finish<GapDouble>(root);
                    c.top = top;
                    c.middle = middle;
                    c.bottom = bottom;
                    c.moveDuration = 1f;
                    c.stayDuration = 0.5f;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Gap, PlaneCollision.collisionShapeEnum.Rect);
                    break;
                }
                case "HoleRect":
                {
                    // Four holders turned 0, 90, 180 and 270 degrees, each holding its Piece
                    // collider; the array order is Side0 to Side3.
                    Transform[] sides = Sides(root, "Side", "Piece", 4);
                    HoleRect c = Finish<HoleRect>(root);
                    c.collisionArr = sides;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Hole, PlaneCollision.collisionShapeEnum.Rect);
                    break;
                }
                case "HoleRound":
                {
                    Transform hole = Part(root, "Hole", 0);
                    HoleRound c = Finish<HoleRound>(root);
                    c.hole = hole;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Hole, PlaneCollision.collisionShapeEnum.Round);
                    break;
                }
                case "HoleClosing":
                {
                    Transform[] sides = Sides(root, "Side", "Piece", 4);
                    HoleClosing c = Finish<HoleClosing>(root);
                    c.collisionArr = sides;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Hole, PlaneCollision.collisionShapeEnum.Rect);
                    break;
                }
                case "LaserFixed":
                {
                    Transform laser = Part(root, "Laser", 0);
                    LaserFixed c = Finish<LaserFixed>(root);
                    c.laser = laser;
                    c.scaleFactor = 1f;
                    // A lone laser has no opening shape, so the shape is Null and the obstacle is
                    // marked mustRotate with the unlimited mode, as Roller and Air also are.
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Laser, PlaneCollision.collisionShapeEnum.Null);
                    pc.mustRotate = true;
                    pc.rotateType = PlaneCollision.rotateTypeEnum.RotateUnlimited;
                    break;
                }
                case "LaserRect":
                {
                    Transform[] beams = Sides(root, "Side", "Beam", 4);
                    LaserRect c = Finish<LaserRect>(root);
                    c.laserArr = beams;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Laser, PlaneCollision.collisionShapeEnum.Rect);
                    break;
                }
                case "Roller":
                {
                    Transform pedestal = Part(root, "Pedestal", 0);
                    Roller c = Finish<Roller>(root);
                    c.pedestal = pedestal;
                    c.speed = 90f;
                    c.pedestalRange = 0.03f;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.StickRoller, PlaneCollision.collisionShapeEnum.Null);
                    pc.mustRotate = true;
                    pc.rotateType = PlaneCollision.rotateTypeEnum.RotateUnlimited;
                    break;
                }
                case "WaveUnit":
                {
                    Transform top = Part(root, "Top", 3), bottom = Part(root, "Bottom", -3);
                    WaveUnit c = Finish<WaveUnit>(root);
                    c.top = top;
                    c.bottom = bottom;
                    pc = Set(c, PlaneCollision.collisionTypeEnum.StickWave, PlaneCollision.collisionShapeEnum.Rect);
                    break;
                }
                case "Air":
                {
                    // The fan part is made only for its Body collider; Air keeps no reference to
                    // it.
                    Part(root, "Fan", 4);
                    Air c = Finish<Air>(root);
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Air, PlaneCollision.collisionShapeEnum.Null);
                    pc.mustRotate = true;
                    pc.rotateType = PlaneCollision.rotateTypeEnum.RotateUnlimited;
                    break;
                }
                case "Flow":
                {
                    Transform rock = Part(root, "Rock", 0);
                    Flow c = Finish<Flow>(root);
                    c.rotateTrans = rock;
                    c.xyRangeLimit = 2f;
                    c.rotSpeedLimit = 30f;
                    c.waveTimeLimitLow = 2f;
                    c.waveTimeLimitHigh = 4f;
                    c.scaleLimitLow = 1f;
                    c.scaleLimitHigh = 2f;
                    // The Channel is moved only after Finish, which is what creates it;
                    // transform.Find would return null before that and the move would throw.
                    pc = Set(c, PlaneCollision.collisionTypeEnum.Flow, PlaneCollision.collisionShapeEnum.Round);
                    // The rock sways over the axis, so the opening is off to one side.
                    root.transform.Find("Channel").localPosition = new Vector3(0, 4, 0);
                    break;
                }
            }
            // codeName is the caller's index, not derived from type; MakeAll passes the Types
            // position, and thickness is 1 for normal and 3 for thick variants.
            pc.codeName = code;
            pc.thickness = thickness;
            return pc;
        }

        /// <summary>
        /// Creates the Channel trigger and only then adds the component, so the parts made earlier
        /// in the case and the Channel are all children of root by the time T is attached.
        /// </summary>
        private static T Finish<T>(GameObject root) where T : PlaneCollision
        {
            Trigger(root, "Channel");
            return root.AddComponent<T>();
        }

        /// <summary>
        /// Returns its argument as the base type so a case can go on to set base fields such as
        /// rotateType and mustRotate.
        /// </summary>
        private static PlaneCollision Set(PlaneCollision c, PlaneCollision.collisionTypeEnum type,
            PlaneCollision.collisionShapeEnum shape)
        {
            c.collisionType = type;
            c.collisionShape = shape;
            return c;
        }

        /// <summary>
        /// A part under the root with its body collider under it.
        /// </summary>
        private static Transform Part(GameObject root, string name, float y)
        {
            // The part's Body child carries the box trigger and a MeshRenderer, giving the path
            // root/part/Body.
            GameObject part = Kit.Child(root, name, new Vector3(0, y, 0));
            Trigger(part, "Body").AddComponent<MeshRenderer>();
            return part.transform;
        }

        /// <summary>
        /// count holders turned evenly round the axis, each with a piece that is itself the body
        /// collider (root/holder/piece).
        /// </summary>
        private static Transform[] Sides(GameObject root, string holderName, string pieceName, int count)
        {
            Transform[] pieces = new Transform[count];
            for (int i = 0; i < count; i++)
            {
                GameObject holder = Kit.Child(root, holderName + i);
                // Angles spread evenly about z: with count 4, holder i turns 360 / 4 * i, so 0,
                // 90, 180 and 270 degrees; with count 0 the array is simply empty.
                holder.transform.localEulerAngles = new Vector3(0, 0, 360f / count * i);
                pieces[i] = Trigger(holder, pieceName).transform;
            }
            return pieces;
        }

        /// <summary>
        /// A child with a trigger box; nothing is simulated, so its size does not matter (the
        /// host sends the plane's triggers).
        /// </summary>
        private static GameObject Trigger(GameObject parent, string name)
        {
            GameObject go = Kit.Child(parent, name);
            go.AddComponent<BoxCollider>();
            return go;
        }

        /// <summary>
        /// The level pools. Weights are running totals, as CollisionContainer reads them. Every
        /// level spawns in every theme (notSpawnTheme Null); harder ones open with the average score.
        /// </summary>
        public static CollisionContainer.CollisionLevel[] Levels()
        {
            // Indices point into Types: the first pool is GapNormal, HoleRound, HoleRect and
            // WaveUnit; the four levels open at minimum averages 0, 0, 3 and 6. The last level is
            // given empty last arrays, so its lastCollisionArr has no entries.
            return new[]
            {
                Level("Easy gaps and holes", 3, 0, new[] { 0, 5, 4, 10 }, new[] { 3f, 2f, 2f, 1f }, new[] { 0 }, new[] { 1f }),
                Level("Closing", 2, 0, new[] { 1, 6, 0 }, new[] { 2f, 2f, 1f }, new[] { 2 }, new[] { 1f }),
                Level("Lasers", 1.5f, 3, new[] { 7, 8, 5 }, new[] { 2f, 2f, 1f }, new[] { 3 }, new[] { 1f }),
                Level("Rollers, air and flow", 1, 6, new[] { 9, 11, 12 }, new[] { 2f, 1f, 1f }, new int[0], new float[0]),
            };
        }

        /// <summary>
        /// Fills one level with the values every level shares here, notSpawnTheme Null and spawn
        /// distances 40 to 70, and builds the main and last pools separately, each from its own
        /// index and weight arrays.
        /// </summary>
        private static CollisionContainer.CollisionLevel Level(string comment, float probability, float minAverage,
            int[] index, float[] weight, int[] lastIndex, float[] lastWeight)
        {
            CollisionContainer.CollisionLevel level = new CollisionContainer.CollisionLevel();
            level.comment = comment;
            level.probability = probability;
            level.minAverageScore = minAverage;
            level.notSpawnTheme = GameManager.ThemeEnum.Null;
            level.spawnDistanceL = 40;
            level.spawnDistanceH = 70;
            level.collisionArr = Pool(index, weight);
            level.lastCollisionArr = Pool(lastIndex, lastWeight);
            return level;
        }

        /// <summary>
        /// Pairs indices with running totals of the weights. For weights 3, 2, 2 and 1 the stored
        /// probabilities are 3, 5, 7 and 8. weight must have at least as many entries as index, or
        /// the loop throws IndexOutOfRangeException; empty arrays give an empty pool.
        /// </summary>
        private static CollisionContainer.IndexProbability[] Pool(int[] index, float[] weight)
        {
            CollisionContainer.IndexProbability[] arr = new CollisionContainer.IndexProbability[index.Length];
            float total = 0;
            for (int i = 0; i < index.Length; i++)
            {
                total += weight[i];
                arr[i] = new CollisionContainer.IndexProbability();
                arr[i].index = index[i];
                arr[i].probability = total;
            }
            return arr;
        }
    }
}
