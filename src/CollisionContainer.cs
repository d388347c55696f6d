/*
 * Chooses obstacle prefabs by weighted random draws. RefreshLevelList builds, for each theme, a
 * cumulative-weight list of eligible CollisionLevels. RefreshLevel draws one level for the current
 * theme and caches its prefab tables. GetCollision and GetLast then draw prefab indices from those
 * tables. RefreshLevelList must run before RefreshLevel, and RefreshLevel before any draw. The
 * shared obstacle material's rim colour follows theme colour changes at half intensity.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Weltavex
{
    public class CollisionContainer : MonoBehaviour
    {
        /// <summary>
        /// The probabilities in collisionArr and lastCollisionArr are read as cumulative and
        /// ascending, with the last entry as the total. With entries 0.5 and 1.0, a draw of 0.7
        /// selects the second.
        /// </summary>
        [Serializable]
        public class CollisionLevel
        {
            public string comment;

            public bool testFlag;
            public IndexProbability[] collisionArr;
            public IndexProbability[] lastCollisionArr;

            /// <summary>
            /// A plain per-level weight. RefreshLevelList accumulates these weights into cumulative
            /// values.
            /// </summary>
            public float probability;
            public bool rotateSameFlag;

            public float spawnDistanceH=70;
            public float spawnDistanceL=40;

            public float minAverageScore;

            public GameManager.ThemeEnum notSpawnTheme;
        }
        [Serializable]
        public class IndexProbability
        {
            public int index;
            public float probability;
        }

        /// <summary>
        /// A prefab pair. thicken is optional and the draws fall back to normal when it is null.
        /// </summary>
        [Serializable]
        public class CollisionData
        {
            public PlaneCollision normal;
            public PlaneCollision thicken;
        }

        public static CollisionContainer Instance;

        public bool testFlag;
        public Material collisionMaterail;

        public CollisionData[] collisionArr;

        public CollisionLevel[] collisionLevelArr;
        IndexProbability[] _currArr;
        IndexProbability[] _currLastArr;

        static CollisionLevel _CurrLevel;
        public static CollisionLevel CurrLevel { get { return _CurrLevel; } }

        List<List<IndexProbability>> _levelList;

        /// <summary>
        /// Average score used for the last list build, -1 until the first build.
        /// </summary>
        float _lastAverageScore=-1;

        void Start()
        {
            Instance = this;
            RenderManager.ColorChange += ColorChangeHandler;
        }

        public PlaneCollision GetCollision(bool thickenFlag)
        {
            PlaneCollision collision = null;

            // The float overload of Range can return the maximum itself. In that case no entry is
            // strictly greater and null is returned.
            float randomF = UnityEngine.Random.Range(0, _currArr[_currArr.Length - 1].probability);
            for (int i = 0; i < _currArr.Length; i++)
            {
                if (randomF < _currArr[i].probability)
                {
                    int index = _currArr[i].index;
                    CollisionData data = collisionArr[index];

                    if (thickenFlag && data.thicken != null)
                    {
                        collision = data.thicken;
                    }
                    else
                    {
                        collision = data.normal;
                    }
                    break;
                }
            }
            return collision;
        }
        public PlaneCollision GetLast(bool thickenFlag)
        {
            PlaneCollision collision = null;

            // An empty last table makes this behave exactly like GetCollision.
            if (_CurrLevel.lastCollisionArr.Length > 0)
            {
                float randomF = UnityEngine.Random.Range(0, _currLastArr[_currLastArr.Length - 1].probability);
                for (int i = 0; i < _currLastArr.Length; i++)
                {
                    if (randomF < _currLastArr[i].probability)
                    {
                        int index = _currLastArr[i].index;
                        CollisionData data = collisionArr[index];

                        if (thickenFlag && data.thicken != null)
                        {
                            collision = data.thicken;
                        }
                        else
                        {
                            collision = data.normal;
                        }
                        break;
                    }
                }
            }
            else
            {
                collision = GetCollision(thickenFlag);
            }
            return collision;
        }

        /// <summary>
        /// While the touch guide shows, level 0 is always used. Otherwise a cumulative draw picks a
        /// level: weights 2 and 3 give 2 and 5, and a draw of 3.1 picks the second. A draw exactly
        /// on a boundary matches nothing, so the previous _CurrLevel is kept.
        /// </summary>
        public void RefreshLevel()
        {
            // Lists were built in backgroundArr order, and here they are indexed by the theme's
            // enum value.
            List<IndexProbability> list = _levelList[(int)RenderManager.CurrTheme];
            if (GameManager.ShowTouchGuide)
            {
                _CurrLevel = collisionLevelArr[0];
            }
            else
            {
                float randomF = UnityEngine.Random.Range(0, list[list.Count - 1].probability);
                if (list[0].probability > randomF)
                {
                    _CurrLevel = collisionLevelArr[list[0].index];
                }
                else
                {
                    for (int i = 1; i < list.Count; i++)
                    {
                        if (list[i - 1].probability < randomF && list[i].probability > randomF)
                        {
                            _CurrLevel = collisionLevelArr[list[i].index];
                        }
                    }
                }
            }
            _currArr = _CurrLevel.collisionArr;
            _currLastArr = _CurrLevel.lastCollisionArr;
        }
        public void RefreshLevelList()
        {
            _levelList = new List<List<IndexProbability>>();
            for (int i = 0; i < RenderManager.Instance.backgroundArr.Length; i++)
            {
                RenderManager.ThemeCFG theme = RenderManager.Instance.backgroundArr[i];
                List<IndexProbability> list = new List<IndexProbability>();
                for (int j = 0; j < collisionLevelArr.Length; j++)
                {
                    CollisionLevel level = collisionLevelArr[j];
                    bool canAdd = false;
                    if (testFlag)
                    {
                        canAdd = level.testFlag;
                    }
                    else
                    {
                        // Eligible when the level is not excluded for this theme and its score
                        // threshold has been reached.
                        canAdd =  level.notSpawnTheme != theme.theme && level.minAverageScore <= GameManager.AverageScore ;
                    }
                    if (canAdd)
                    {
                        IndexProbability indexPro = new IndexProbability();
                        indexPro.index = j;
                        if (list.Count > 0)
                        {
                            // Running sum: weights 2, 0 and 3 become 2, 2 and 5. A zero-weight
                            // level therefore never wins the strict comparisons in RefreshLevel.
                            indexPro.probability = list[list.Count - 1].probability + level.probability;
                        }
                        else
                        {
                            indexPro.probability = level.probability;
                        }
                        list.Add(indexPro);
                    }
                }
                _levelList.Add(list);
            }
            _lastAverageScore = GameManager.AverageScore;
        }

        void ColorChangeHandler(Color color, float duration)
        {
            // A positive duration tweens the colour. Zero or less sets it immediately. Multiplying
            // by 0.5 halves alpha as well as RGB.
            if (duration > 0)
            {
                collisionMaterail.DOColor(color * 0.5f, "_V_CW_Rim_Color", duration);
            }
            else
            {
                collisionMaterail.SetColor("_V_CW_Rim_Color", color * 0.5f);
            }
        }

        public static float GetSpawnDistance()
        {
            // Both ends are inclusive for floats, so the defaults give a distance from 40 to 70.
            return UnityEngine.Random.Range(_CurrLevel.spawnDistanceL, _CurrLevel.spawnDistanceH);
        }
    }
}
