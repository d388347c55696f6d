/*
 * Builds an endless tunnel ahead of the player's plane by placing pooled ring objects every
 * ringInterval along z. Update compares the plane's z plus preSpawnDistance with the next spawn z,
 * adding at most one ring and one ghost plane per frame and returning the oldest to KPool once a
 * cap is passed. Ghost planes spawn only while ghostPlaneFlag is set and the game is in the Gaming
 * state. Both kinds hang under one root object that this class shows and hides. Entering Idle
 * clears both and restarts at z = 0. Start must run before Update, since it creates that root and
 * sets the ring cap.
 */
using DG.Tweening;

using UnityEngine;
using System;
using System.Collections.Generic;

namespace Weltavex
{
    public class TunnelBackground : Background
    {
        /// <summary>
        /// How far past the plane's z the tunnel is kept built.
        /// </summary>
        public float preSpawnDistance = 200.0f;

        /// <summary>
        /// Multiplies every component of the theme colour, alpha included, so the rings come out
        /// brighter than the background.
        /// </summary>
        public float ringColorScale = 1.5f;

        /// <summary>
        /// Gap along z between rings; it also sets the ring cap in Start.
        /// </summary>
        public float ringInterval = 30.0f;

        public bool ghostPlaneFlag;

        public GameObject ghostPlanePrefab;

        /// <summary>
        /// Gap between ghost planes is drawn from Low to High, 100–500 by default.
        /// </summary>
        public float ghostPlaneIntervalHigh = 500.0f;

        public float ghostPlaneIntervalLow = 100.0f;

        /// <summary>
        /// Ghost planes spawn this far from the tunnel axis.
        /// </summary>
        public float ghostPlaneRadiusHigh = 7.0f;

        public float ghostPlaneRadiusLow = 3.0f;

        /// <summary>
        /// Each spinning axis gets a rate between minus and plus this limit.
        /// </summary>
        public float ghostPlaneRotLimit = 5.0f;

        public float ghostPlaneWaveTimeHigh = 20.0f;

        public float ghostPlaneWaveTimeLow = 10.0f;

        /// <summary>
        /// Sideways drift stays within ±0.5 on x and y, while forward speed is 10–14 along z.
        /// </summary>
        public float ghostPlaneXYSpeedLimit = 0.5f;

        public float ghostPlaneZSpeedHigh = 14.0f;

        public float ghostPlaneZSpeedLow = 10.0f;

        public Material ringMaterial;

        public GameObject ringPrefab;

        private List<GameObject> _ghostList = new List<GameObject>();

        private float _ghostSpawnZ;

        /// <summary>
        /// Set in Start as preSpawnDistance / ringInterval + 3; with 200 and 30 that is 6 + 3 = 9
        /// rings.
        /// </summary>
        private int _ringCapacity;

        private float _planeZ;

        /// <summary>
        /// A separate root object, not a child of this one, so it has to be shown and hidden by
        /// hand.
        /// </summary>
        private Transform _ringParent;

        private List<GameObject> _ringList = new List<GameObject>();

        /// <summary>
        /// z of the next ring; it only grows, by ringInterval each spawn, until Reset.
        /// </summary>
        private float _ringSpawnZ;

        public override void ColorChangeHandler(Color color, float duration)
        {
            // A positive duration tweens the material's colour; zero or less sets it at once.
            if (duration > 0)
            {
                ringMaterial.DOColor(color * ringColorScale, duration);
            }
            else
            {
                ringMaterial.color = color * ringColorScale;
            }
        }

        public override void SetBackgroundActive(bool active)
        {
            base.SetBackgroundActive(active);
            // The base call cannot reach the rings because they are not children of this object.
            _ringParent.gameObject.SetActive(active);
        }

        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    // Entering Idle returns every ring and ghost to the pool and restarts
                    // spawning from z = 0.
                    Reset();
                    break;
            }
        }

        private void Reset()
        {
            for (var i = 0; i < _ringList.Count; i++)
            {
                KPool.Despawn(_ringList[i]);
            }
            _ringList.Clear();
            _ringSpawnZ = 0;

            if (ghostPlaneFlag)
            {
                for (var i = 0; i < _ghostList.Count; i++)
                {
                    KPool.Despawn(_ghostList[i]);
                }
                _ghostList.Clear();
                _ghostSpawnZ = 0;
            }
        }

        private void SpawnGhostPlane()
        {
            // Each ghost plane gets a random point on a circle around the axis at _ghostSpawnZ,
            // and the next spawn point then moves ahead by a random gap.
            GameObject go = KPool.Spawn(ghostPlanePrefab);

            float angle = UnityEngine.Random.Range(0f, 360f);
            float radius = UnityEngine.Random.Range(ghostPlaneRadiusLow, ghostPlaneRadiusHigh);
            // Random.Range(0f, 360f) is passed to Mathf.Cos and Mathf.Sin, which take radians, so
            // the angle simply wraps many times; the spawn point still lies on a circle of that
            // radius around the tunnel axis.
            float x = radius * Mathf.Cos(angle);
            float y = radius * Mathf.Sin(angle);

            go.transform.position = new Vector3(x, y, _ghostSpawnZ);
            _ghostSpawnZ += UnityEngine.Random.Range(ghostPlaneIntervalLow, ghostPlaneIntervalHigh);
            // Parented under the ring root so the ghosts are hidden along with the rings.
            go.transform.parent = _ringParent;
            _ghostList.Add(go);

            GhostPlaneMove move = go.GetComponent<GhostPlaneMove>();
            // Init runs before waveTime and the speeds are set, so those random values are not
            // reset by it.
            move.Init();
            move.waveTime = UnityEngine.Random.Range(ghostPlaneWaveTimeLow, ghostPlaneWaveTimeHigh);

            // One axis gets a random starting angle and the other two get the spin rates.
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    go.transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(0f, 360f), 0, 0);
                    move.rotSpeed = new Vector3(0, UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit));
                    break;

                case 1:
                    go.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0);
                    move.rotSpeed = new Vector3(UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), 0, UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit));
                    break;

                case 2:
                    go.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
                    move.rotSpeed = new Vector3(UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), UnityEngine.Random.Range(-ghostPlaneRotLimit, ghostPlaneRotLimit), 0);
                    break;
            }

            move.moveSpeed = new Vector3(UnityEngine.Random.Range(-ghostPlaneXYSpeedLimit, ghostPlaneXYSpeedLimit), UnityEngine.Random.Range(-ghostPlaneXYSpeedLimit, ghostPlaneXYSpeedLimit), UnityEngine.Random.Range(ghostPlaneZSpeedLow, ghostPlaneZSpeedHigh));
        }

        #region Unity函数
        public override void Start()
        {
            base.Start();
            // Three extra rings are kept beyond what preSpawnDistance needs, so rings behind the
            // plane are released a little after it passes them.
            _ringCapacity = (int)(preSpawnDistance / ringInterval) + 3;
            _ringParent = new GameObject("ringParent").transform;
            GameManager.GameStatusChange += GameStatusChangeHandler;
        }

        private void OnDisable()
        {
            // OnEnable and OnDisable can run before Start creates the ring root, so the null check
            // is needed.
            if (_ringParent != null)
            {
                _ringParent.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            if (_ringParent != null)
            {
                _ringParent.gameObject.SetActive(true);
            }
        }

        private void Update()
        {
            if (_activeFlag)
            {
                _planeZ = PlaneController.Instance.transform.position.z;

                // At most one ring per frame: if the plane jumps far ahead, the gap fills over
                // several frames.
                if (_planeZ + preSpawnDistance > _ringSpawnZ)
                {
                    GameObject go = KPool.Spawn(ringPrefab);
                    // The 90-degree x rotation turns the ring to face along the z axis.
                    go.transform.eulerAngles = new Vector3(90, 0, 0);
                    go.transform.position = new Vector3(0, 0, _ringSpawnZ);
                    go.transform.parent = _ringParent;
                    _ringList.Add(go);
                    _ringSpawnZ += ringInterval;
                    // Only the last _ringCapacity rings stay; the oldest, behind the plane, goes
                    // back to the pool.
                    if (_ringList.Count > _ringCapacity)
                    {
                        KPool.Despawn(_ringList[0]);
                        _ringList.RemoveAt(0);
                    }
                }

                if (ghostPlaneFlag)
                {
                    // Ghost planes only spawn in the Gaming state, although rings keep coming in
                    // any state while the background is active.
                    if (_planeZ + preSpawnDistance > _ghostSpawnZ
                        && GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
                    {
                        SpawnGhostPlane();
                        // No more than three ghost planes stay alive; the oldest goes back to the
                        // pool.
                        if (_ghostList.Count > 3)
                        {
                            KPool.Despawn(_ghostList[0]);
                            _ghostList.RemoveAt(0);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
