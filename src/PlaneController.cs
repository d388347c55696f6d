/*
 * Flies the player's plane forward along Z each physics step, reading input from the touch guide
 * while it is shown and from the input manager otherwise. In Gaming, input rolls and lifts the
 * plane and tilts its model; in Idle it only drifts forward slowly; in Ending this class adds no
 * movement. Entering Ending builds a path from the start point through the passed spawn objects to
 * the plane's current spot, then plays the spline tween backwards in Update until it reaches the
 * start or time runs out, and then returns to Idle. The static Instance and particle references
 * set in Start are what the static Collision and PassThrough use.
 */
using UnityEngine;
using VacuumShaders.CurvedWorld;
using SWS;
using DG.Tweening;

namespace Weltavex
{
    /*
     * 控制飞机的
     * 
    */
    public class PlaneController : MonoBehaviour
    {
        public class PassThroughPoint
        {
            public Vector3 position;
            public Vector3 rotation;
        }

        /*
         * Public
         * 
        */

        [HideInInspector]
        public static ParticleSystem BurstInstance;
        [HideInInspector]
        public static ParticleSystem EndParticleInstance;
        [HideInInspector]
        public static PlaneController Instance;
        [Header("速度常数设置")]
        public ParticleSystem burst;
        public ParticleSystem endParticle;
        [Tooltip("游戏中的Z轴速度")]
        public float gameZSpeed = 22;
        [Tooltip("空闲时的Z轴速度")]
        public float idleZSpeed = 5;
        [Space()]
        [Header("飞机位置角度")]
        [Tooltip("飞机限制旋转角度")]
        public float planeXRotLimit = 20;
        [Tooltip("飞机转角速度")]
        public float planeRotSpeed = 0.2f;
        public float propellorRotateSpeed = 16;
        public Ease rewindSpeedAccEase;
        [Tooltip("倒放到汇合点时会停留的时间")]
        public float rewindDelay = 0.5f;
        [Tooltip("倒放的最大速度")]
        public float rewindMaxSpeed = 1.5f;
        [Tooltip("倒放速度加速持续时间")]
        public float rewindSpeedAccDuration = 5;
        public float rotationSpeed;
        public Vector3 startPos = new Vector3(0, 0, -3);
        [Space()]
        public float modelPosLerpFactor = 0.1f;
        public float planeYRotLimit = 3;
        public Light planeLight1;
        public Light planeLight2;
        public Transform planeModel;
        [Tooltip("结束的放电光")]
        public Light pointLight;
        [Tooltip("螺旋桨")]
        public Transform propellor;
        [Tooltip("镜头下的光")]
        public Light spotLight;
        public ParticleSystem spotLightParticle;
        public Transform startPoint;
        public ParticleSystem[] tearsParticles;
        [Space()]
        public float yMoveSpeed;

        /*
         * Private
         * 
        */
        public float axisFactor;
        public Transform endPoint;
        public Texture redPlane;
        public Texture yellowPlane;
        private splineMove _move;
        private bool _rewindFlag;
        // True则只会倒放1s,False则会倒放到汇合点
        private bool _rewindShortFlag;
        private float _rewindSpeed;
        private float _rewindTS;
        private Vector2 _tempInput;
        private Vector3 _tempModelRot;
        private Vector3 _tempPos;
        private Vector3 _tempRot;
        private float _zSpeed;
        private Vector3 _tempModelPos;
        private bool _collisionFlag;
        public int yellowPieceKey = 1216;

        /*
         * Properties
         * 
        */
        public static float CurrSpeed { get { return Instance._zSpeed; } }

        public static float RewindSpeedRatio
        {
            // Offsets the rewind speed before scaling: with rewindMaxSpeed 1.5 this gives 0.2 at
            // rest and (1.5 + 0.3) / 1.5 = 1.2 at full speed, so it can exceed 1.
            get { return (Instance._rewindSpeed + 0.3f) / Instance.rewindMaxSpeed; }
        }

        private void FixedUpdate()
        {
            // These are cleared every step so states other than Gaming add no steering, and Ending
            // keeps a zero forward speed.
            _tempPos = Vector3.zero;
            _tempModelPos = Vector3.zero;
            _zSpeed = 0;
            
            // 获取输入位置
            if (GameManager.ShowTouchGuide)
                _tempInput = GameWidget.GuideInput;
            else
                _tempInput = InputManager.InputData;
            
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                _zSpeed = gameZSpeed;

                _tempRot = transform.localEulerAngles;
                _tempRot.z += _tempInput.x*rotationSpeed*Time.deltaTime;

                // This uses the already rolled up axis, so vertical input moves the plane along
                // its own tilted up direction rather than world Y.
                _tempPos = transform.up*_tempInput.y*yMoveSpeed*Time.deltaTime;

                _tempModelRot = planeModel.localEulerAngles;
                // Euler angles come back in the 0 to 360 range; values above 180 are mapped to
                // negative so pitch stays signed like the target below.
                if (_tempModelRot.x > 180) _tempModelRot.x -= 360;

                // Both vertical and any sideways input pitch the model the same way: input y 0.5
                // and x -0.5 give a target of -(0.5 + 0.5) * 20 = -20 degrees, approached by
                // planeRotSpeed of the gap each step.
                _tempModelRot.x = Mathf.LerpAngle(_tempModelRot.x,
                    -(_tempInput.y + Mathf.Abs(_tempInput.x))*planeXRotLimit, planeRotSpeed);
                _tempModelRot.y = Mathf.LerpAngle(_tempModelRot.y, _tempInput.x*planeYRotLimit,
                    planeRotSpeed);

                transform.rotation = Quaternion.Euler(_tempRot);
                planeModel.localEulerAngles = _tempModelRot;

                // Raises the model in proportion to sideways input, eased toward that height by
                // modelPosLerpFactor.
                _tempModelPos = Vector3.up*Mathf.Abs(_tempInput.x)*axisFactor;
                planeModel.localPosition = Vector3.Lerp(planeModel.localPosition, _tempModelPos, modelPosLerpFactor);
            }
            else if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
                _zSpeed = idleZSpeed;

            // In Ending the position is left to the path rewind.
            if (GameManager.CurrStatus != GameManager.GameStatusEnum.Ending)
            {
                _tempPos.z += _zSpeed*Time.deltaTime;
                transform.position += _tempPos;
            }

            // The propeller spins in every state, including Ending.
            propellor.Rotate(Vector3.forward, propellorRotateSpeed*Time.deltaTime);
        }

        // Use this for initialization
        private void Start()
        {
            // Instance is only set here, so the static members fail if they are used before this
            // Start runs.
            Instance = this;

            GameManager.GameStatusChange += GameStatusChangeHandler;
            RenderManager.ColorChange += ColorChangeHandler;
            // Each effect is spawned once and then moved and replayed through these static
            // references.
            BurstInstance = KPool.Spawn(burst);
            EndParticleInstance = KPool.Spawn(endParticle);

            _move = GetComponent<splineMove>();
            
            // 4倍镜头光补偿
            if (SystemInfo.graphicsShaderLevel < 30)
            {
                planeLight1.intensity *= 4;
                planeLight2.intensity *= 4;
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // 倒放
            if (_rewindFlag)
            {
                // Only the long rewind steps back here, by _rewindSpeed per frame; the short
                // rewind is tweened straight to zero in RewindCB.
                if (!_rewindShortFlag)
                    _move.tween.fullPosition -= _rewindSpeed; 

                // Uses real time since Rewind, so the endDuration cap holds even if the time scale
                // changes.
                if (_move.tween.fullPosition <= 0 || (Time.realtimeSinceStartup - _rewindTS >= GameManager.Instance.endDuration))
                {
                    _move.tween.fullPosition = 0;
                    RewindEnd();
                }
            }
        }
        public void CheckPlaneTexture()
        {
            if(PiecesManager.IsPieceUnread(yellowPieceKey.ToString()))
            {
                // Sets the texture on the shared material, so every renderer using that material
                // changes with it.
                propellor.GetComponent<Renderer>().sharedMaterial.mainTexture = redPlane;
            }
            else
            {
                propellor.GetComponent<Renderer>().sharedMaterial.mainTexture = yellowPlane;
            }
        }

        /// <summary>
        /// Must run before RewindCB, because it sets _rewindShortFlag for the coming rewind. The
        /// length grows past 100 units by one unit of duration per 250 units: a distance of 225
        /// gives endMinDuration + 0.5, a distance of 50 gives endMinDuration with the short flag
        /// set, and the result is capped at endMaxDuration.
        /// </summary>
        public float EndSet()
        {
            // 根据相机和飞机的位置获取镜头和正式相机的偏移量
            FollowCamera.CameraZ = FollowCamera.Instance.transform.position.z - transform.position.z;
            FollowCamera.CameraRotZ = FollowCamera.Instance.transform.eulerAngles.z - transform.eulerAngles.z;
            // 设置倒放起点
            startPoint.position = startPos;
            // 设置倒放终点
            endPoint.position = transform.position;
            endPoint.rotation = transform.rotation;
            
            var distance = endPoint.position.z - startPoint.position.z;
            float rewindDuration = 0;
            
            _rewindShortFlag = distance < 100;
            if (distance < 100)
                rewindDuration = GameManager.Instance.endMinDuration;
            else
                rewindDuration = GameManager.Instance.endMinDuration + (distance - 100)/(350 - 100);

            if (rewindDuration > GameManager.Instance.endMaxDuration)
                rewindDuration = GameManager.Instance.endMaxDuration;
            
            return rewindDuration;
        }

        // 色调变化的处理函数
        private void ColorChangeHandler(Color color, float duration)
        {
            // Black is ignored entirely, so no particle or light changes.
            if (color != Color.black)
            {
                if (tearsParticles != null && tearsParticles.Length > 0)
                    foreach (var item in tearsParticles)
                    {
                        item.startColor = color;
                    }

                BurstInstance.startColor = color; // 特效
                EndParticleInstance.startColor = color;
                Vector3 hsv = KUtils.RGBToHSV(color);
                // Only the airflow particle and the lights get the colour at 40% of its
                // saturation; the tears, burst and end particles keep the full colour.
                hsv.y *= 0.4f;
                color = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
                spotLightParticle.startColor = color; // 气流
                // A positive duration fades the lights over that time; zero or less sets them at
                // once.
                if (duration > 0)
                {
                    planeLight1.DOColor(color, duration); // 主光
                    planeLight2.DOColor(color, duration);
                    spotLight.DOColor(color, duration); // 聚光灯
                    pointLight.DOColor(color, duration); // 点光
                }
                else
                {
                    planeLight1.color = color; // 主光
                    planeLight2.color = color;
                    spotLight.color = color; // 聚光灯
                    pointLight.color = color; // 点光
                }
            }
        }

        // 游戏状态变化的处理函数
        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    // Going back to Idle restarts the tears and puts the plane back at the start
                    // with level rotations.
                    if (tearsParticles != null && tearsParticles.Length > 0)
                        foreach (var item in tearsParticles)
                        {
                            item.Play();
                        }
                    Reset();
                    break;
                case GameManager.GameStatusEnum.Gaming:
                    break; 
                case GameManager.GameStatusEnum.Ending:
                    Rewind();
                    break;
            }
        }

        // 重设数据
        private void Reset()
        {
            transform.position = startPos;
            planeModel.localEulerAngles = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            
            // Cleared each run so the end burst in Rewind shows only after a collision in that
            // run.
            _collisionFlag = false;
        }

        // 飞机开始倒放
        private void Rewind()
        {
            if (_collisionFlag)
            {
                EndParticleInstance.transform.position = Instance.transform.position + new Vector3(0, 0, 1);
                EndParticleInstance.Play();
            }

            _rewindTS = Time.realtimeSinceStartup;

            var thePathManager = GameManager.Instance.GetComponent<PathManager>(); // 获取飞机飞行的路径管理器
            var spawnList = CollisionSpawner.spawnList;
            // Holds the start, every spawn passed so far and the end: with CurrCollisionIndex 3
            // this is 5 slots, namely startPoint, spawns 0 to 2 and endPoint.
            var wayPointsArray = new Transform[CollisionSpawner.CurrCollisionIndex + 2];
            wayPointsArray[0] = startPoint;
            for (var i = 0; i < CollisionSpawner.CurrCollisionIndex; i++)
                wayPointsArray[i + 1] = spawnList[i].transform;
            wayPointsArray[CollisionSpawner.CurrCollisionIndex + 1] = endPoint;

            _rewindSpeed = 0;
           
            thePathManager.Create(wayPointsArray, false);
            _move.SetPath(thePathManager);
            // Jumps to the last waypoint, which is endPoint where the plane stopped, and holds it
            // there until the timer fires after rewindDelay.
            _move.GoToWaypoint(CollisionSpawner.CurrCollisionIndex + 1);
            _move.Pause(0);

            WTimerManager.AddTimer(rewindDelay, RewindCB, this, true, 1, null, null);
        }

        private void RewindCB(WSimpleBundle bundle)
        {
            _rewindFlag = true;

            // A short rewind tweens the path position straight to zero; a long one ramps
            // _rewindSpeed from zero to rewindMaxSpeed for Update to use. SetUpdate(true) makes
            // both tweens ignore the time scale.
            if (_rewindShortFlag)
                DOTween.To(() => _move.tween.fullPosition, x => _move.tween.fullPosition = x, 0, rewindSpeedAccDuration)
                    .SetUpdate(true).SetEase(rewindSpeedAccEase);
            else
                DOTween.To(() => _rewindSpeed, x => _rewindSpeed = x, rewindMaxSpeed, rewindSpeedAccDuration)
                    .SetUpdate(true).SetEase(rewindSpeedAccEase);
            
            // Levels the model over 3 seconds while the rewind plays.
            planeModel.DOLocalRotate(Vector3.zero, 3).SetUpdate(true);
        }

        // 结束倒放
        private void RewindEnd()
        {
            _rewindFlag = false;
            _move.Stop();
            // Detaches the path so the next rewind starts from the path built in Rewind.
            _move.pathContainer = null;
            GameManager.Idle();
        }

        public static void Collision(bool wall, int collisionIndex = 0)
        {
            // In Zen and About modes nothing ends the run; a wall hit only moves the plane back to
            // X and Y of zero and keeps its Z.
            if (GameManager.CurrGameType != GameManager.GameTypeEnum.Zen &&
                GameManager.CurrGameType != GameManager.GameTypeEnum.About)
            {
                // The end reason is "Wall", or "Coll" followed by the obstacle code.
                Instance._collisionFlag = true;
                GameManager.End(wall ? "Wall" : "Coll" + collisionIndex);
            }
            else
            {
                if (wall)
                    Instance.transform.position = new Vector3(0, 0, Instance.transform.position.z);
            }
        }

        /// <summary>
        /// 是否展示光效
        /// </summary>
        /// <param name="showFX"></param>
        public static void PassThrough(bool showFX)
        {
            // Passes count toward the score only while Gaming, with the burst shown 5 units ahead
            // of the plane.
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                GameManager.Score++;

                if (showFX)
                {
                    BurstInstance.transform.position = Instance.transform.position + new Vector3(0, 0, 5);
                    BurstInstance.Play();
                }
            }
        }
        
    }
}
