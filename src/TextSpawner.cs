/*
 * Spawns pooled FlowText objects along z, fills them with piece data that depends on the game
 * type, and despawns those the plane has passed. On its first frame, Update places one unfilled
 * text at z -100. While Gaming it tracks the plane's z, and every 30 frames it runs the despawn
 * check and, in About mode, the spawn of the next about piece. In About mode, once the pieces run
 * out, a timer ends the game. Other spawns come through the static SpawnText, which needs Awake to
 * have set _Instance. Returning to Idle despawns everything and saves pieces if any Normal or
 * TouchGuide text was filled.
 */
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

namespace Weltavex
{
    public class TextSpawner : MonoBehaviour
    {
        public FlowText prefab;
        public float spawnZDistanceForAbout = 100;
        public float aboutEndDelay = 12;

        /// <summary>
        /// Updated only while Gaming; it holds the last sampled value otherwise.
        /// </summary>
        private float _planeZ;
        private float _aboutSpawnZ;
        private int _aboutPieceIndex;
        /// <summary>
        /// A non-null value means the end is already registered, which keeps a second timer from
        /// being added.
        /// </summary>
        private WTimerManager.Timer _aboutEndTimer;
        private bool _prespawnFlag;
        private List<FlowText> _spawnList = new List<FlowText>();
        /// <summary>
        /// Shader property ids resolved in Start.
        /// </summary>
        public static int DilateHash;
        public static int UnderlayHash;
        /// <summary>
        /// Set when the locked piece handed out is LastPieceKey, and cleared on Ending.
        /// </summary>
        public static bool GameEndFlag;
        private static TextSpawner _Instance;
        /// <summary>
        /// Static; Reset saves pieces only when a Normal or TouchGuide text was filled since the
        /// last reset.
        /// </summary>
        private static bool _SpawnTextFlag;

        /// <summary>
        /// A text is despawned once it lies more than 10 units behind the plane: a plane at z 120
        /// removes one at z 105. The a-- keeps the index on the element that shifts into the
        /// removed slot.
        /// </summary>
        private void DespawnCheck()
        {
            for (int a = 0; a < _spawnList.Count; a++)
            {
                if (_planeZ > _spawnList[a].transform.position.z + 10)
                {
                    KPool.Despawn(_spawnList[a]);
                    _spawnList.Remove(_spawnList[a]);
                    a--;
                }
            }
        }

        private void SpawnTextInner(float z, bool init = true)
        {
            FlowText text = KPool.Spawn(prefab, new Vector3(0, 0, z), Quaternion.identity);
            if (init)
            {
                TextInit(text);
            }
            _spawnList.Add(text);
        }

        /// <summary>
        /// Reset sets _aboutSpawnZ to -spawnZDistanceForAbout, so with 100 the first check passes
        /// once the plane is past z 0. Each about text is then placed 100 units ahead of the plane.
        /// </summary>
        private void AboutTextSpawnCheck()
        {
            if (_planeZ > _aboutSpawnZ + spawnZDistanceForAbout)
            {
                if (_aboutPieceIndex < PiecesManager.AboutPieceCount)
                {
                    SpawnTextInner(_planeZ + spawnZDistanceForAbout);
                    _aboutSpawnZ = _planeZ;
                }
                else if (_aboutEndTimer == null)
                {
                    _aboutEndTimer = WTimerManager.AddTimer(aboutEndDelay, AboutEndCallback, this);
                }
            }
        }

        /// <summary>
        /// Tests PiecesManager.GameEndFlag, not this class's GameEndFlag.
        /// </summary>
        private void AboutEndCallback(WSimpleBundle bundle)
        {
            if (PiecesManager.GameEndFlag)
            {
                KPlatformNew.CompleteAchievement(KPlatformNew.AchievementEnum.Curtain);
            }
            GameManager.End("About");
        }

        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    Reset();
                    break;
                case GameManager.GameStatusEnum.Ending:
                    GameEndFlag = false;
                    break;
            }
        }

        /// <summary>
        /// Saving happens before _SpawnTextFlag is cleared, so texts filled in the finished run are
        /// still saved.
        /// </summary>
        private void Reset()
        {
            for (int a = 0; a < _spawnList.Count; a++)
            {
                KPool.Despawn(_spawnList[a]);
            }
            _spawnList.Clear();
            _aboutSpawnZ = -spawnZDistanceForAbout;
            if (_SpawnTextFlag)
            {
                PiecesManager.Save();
            }
            _SpawnTextFlag = false;

            _aboutEndTimer = null;
            _aboutPieceIndex = 0;
        }

        /// <summary>
        /// Normal and TouchGuide prefer a locked piece and fall back to an unlocked one. About
        /// reads pieces in order by _aboutPieceIndex, and Zen uses an unlocked piece. Any other
        /// game type passes null to ChangeWords.
        /// </summary>
        private void TextInit(FlowText text)
        {
            GDEPieceData data = null;
            switch (GameManager.CurrGameType)
            {
                case GameManager.GameTypeEnum.Normal:
                case GameManager.GameTypeEnum.TouchGuide:
                    _SpawnTextFlag = true;
                    data = PiecesManager.GetLocked();
                    if (data == null)
                    {
                        data = PiecesManager.GetUnlocked();
                    }
                    else if (data.Key.Equals(PiecesManager.LastPieceKey))
                    {
                        GameEndFlag = true;
                    }
                    break;
                case GameManager.GameTypeEnum.About:
                    data = PiecesManager.GetAbout(_aboutPieceIndex);
                    _aboutPieceIndex++;
                    break;
                case GameManager.GameTypeEnum.Zen:
                    data = PiecesManager.GetUnlocked();
                    break;
            }
            text.ChangeWords(data);
        }

        private void Awake()
        {
            GameManager.GameStatusChange += GameStatusChangeHandler;
            _Instance = this;
        }

        private void Start()
        {
            DilateHash = Shader.PropertyToID("_FaceDilate");
            UnderlayHash = Shader.PropertyToID("_UnderlayDilate");
        }

        void Update()
        {
            // Runs once: the text is not filled, but it joins _spawnList, so the next Reset
            // despawns it.
            if (!_prespawnFlag)
            {
                SpawnTextInner(-100, false);
                _prespawnFlag = true;
            }
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                _planeZ = PlaneController.Instance.transform.position.z;
                // At 60 fps this runs the checks twice a second.
                if (Time.frameCount % 30 == 0)
                {
                    DespawnCheck();
                    if (GameManager.CurrGameType == GameManager.GameTypeEnum.About)
                    {
                        AboutTextSpawnCheck();
                    }
                }
            }
        }

        /// <summary>
        /// Always fills the text with piece data.
        /// </summary>
        public static void SpawnText(float z)
        {
            _Instance.SpawnTextInner(z);
        }
    }
}
