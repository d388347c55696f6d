/*
 * Spawns obstacles ahead of a moving plane in time with a music track's beats, and keeps track of
 * them until they are removed. Start subscribes to game status changes. Idle runs Reset, which
 * despawns everything and clears the static spawnList. Gaming runs Init, which restarts the
 * counters, opens a group through LevelInit and places collisions for the early beats in advance.
 * Each frame, while play is active, SpawnCheck turns travelled distance into music time and spawns
 * a collision or a text marker once a beat is reached and enough distance has passed since the
 * last spawn. Collisions come in groups of _collisionCount, and TextSpawnCheck closes each group,
 * draws whether text follows and sets the next spacing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Weltavex
{
    public class CollisionSpawner : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; CurrCollisionIndex reads through it, so Start must have run before it is
        /// used.
        /// </summary>
        public static CollisionSpawner Instance;

        /// <summary>
        /// Holds every spawned collision in spawn order until Reset clears it; DisactiveCheck only
        /// deactivates entries and leaves them in the list.
        /// </summary>
        public static List <PlaneCollision> spawnList = new List <PlaneCollision>();
        /// <summary>
        /// Index into spawnList of the current collision, advanced by RefreshCurrCollision and
        /// reset to 0 by Init.
        /// </summary>
        public static int CurrCollisionIndex {
            get { return Instance._currCollisionIndex; }
        }

        public PlaneCollision currCollision;
        public float centerDisHLimit = 5f;
        public float centerDisLLimit = 1f;
        public float nearestSpawnZ = 150;
        public float rotateSpeed = 30f;
        public float rotDiffHLimit = 90;
        public float rotDiffLLimit = 0;
        public float rotRandom = 30;
        public float spawnZForward = 100f;
        /// <summary>
        /// With the defaults the low limit (3) is larger than the high one (1), so the vertical
        /// opening shrinks as pillarFactor rises in SpawnCollision.
        /// </summary>
        public float topDownDisHLimit = 1;
        public float topDownDisLLimit = 3;
        public int normalCountL = 4; //min pillar count
        public int normalCountH = 7; //max pillar count
        /// <summary>
        /// Upper end of the per-group count of collisions that may be difficult, reached at
        /// Progress 1 in LevelInit.
        /// </summary>
        public int difficultyCount = 3;
        public float defaultTextChance = 0.3f;
        public float textChanceAcc = 0.1f;
        public int textGuaranteeCount = 5; //force text spawn count
        public float textZ = 100;
        public float intervalZ = 50;
        public float textSpawnDistance = 70; //distance that text show, make sure text come when player back to speed mode
        public float guideEndDistance = 100; //distance that guide stop show, make sure guide come when player back to speed mode
        public bool textCanSpawnContinuous = false; //text spawn after text flag
        public KTransform.SimpleTrans[] guideCollisionArr = null;
        /// <summary>
        /// difficultMin and difficultMax bound _difficultChance, which RandomDifficult interpolates
        /// by Progress.
        /// </summary>
        public float difficultMin;
        public float difficultMax = 0.6f;

        private int _collisionIndex;
        private int _currBeatIndex;
        private int _currCollisionIndex;
        /// <summary>
        /// Groups in a row that ended without text; saved under CurrNoGuaranteeCount in PlayerPrefs
        /// so it carries across sessions.
        /// </summary>
        private int _currNoGuaranteeCount;
        private float _currTextChance;
        private float _currTime; //curr time (distance/speed)
        private float _difficultChance;
        private float _lastRot;
        private float _planeZ;
        private float _spawnDistance;
        private float _lastSpawnZ;
        private float _startPlaneZ;
        private MusicData.Beat _tempBeat;
        private Transform _tempTrans;
        private float _timeForward; //the time that collision would be spawned at spawnZForward
        private int _collisionCount;
        /// <summary>
        /// Position of the next collision within the current group; LevelInit resets it to 0.
        /// </summary>
        private int _collisionCountIndex;
        private float _groupRotateSpeed;
        /// <summary>
        /// Set when a group ends; the next matching beat in SpawnCheck spawns text instead of a
        /// collision.
        /// </summary>
        private bool _spawnTextFlag;
        private int _currDifficultCount;

        /// <summary>
        /// Past the end of spawnList the index keeps growing, but currCollision stays on the last
        /// entry.
        /// </summary>
        public void RefreshCurrCollision()
        {
            _currCollisionIndex++;
            if (_currCollisionIndex < spawnList.Count)
            {
                currCollision = spawnList[_currCollisionIndex];
            }
        }
        //make sure correct beat index for _currTime
        void BeatIndexCheck()
        {
            // Once _currTime passes the final beat, index 0 is chosen so the next loop of the
            // track starts from its first beat. Otherwise the index only moves forward and stops
            // at the first beat not earlier than _currTime, assuming beat times ascend.
            if (_currTime < AudioManager.MusicData.beatList[AudioManager.MusicData.beatList.Count - 1].time)
            {
                while (AudioManager.MusicData.beatList[_currBeatIndex].time < _currTime)
                {
                    if (_currBeatIndex < AudioManager.MusicData.beatList.Count - 1)
                    {
                        _currBeatIndex++;
                    }
                    else
                    {
                        _currBeatIndex = 0;
                    }
                }
            }
            else
            {
                _currBeatIndex = 0;
            }
        }
        //initialize collision for game or about
        void CollisionInit(PlaneCollision collision)
        {
            collision.id = _collisionIndex;
            // Init clears currCollision, so only the first collision spawned after Init becomes
            // current here.
            if (currCollision == null)
            {
                currCollision = collision;
            }
            // The name records total index, position in group, beat index and that beat's time,
            // for example 12;3;40:18.5.
            collision.name = _collisionIndex + ";" + _collisionCountIndex + ";"
            + _currBeatIndex + ":" + AudioManager.MusicData.beatList[_currBeatIndex].time;
            spawnList.Add(collision);
            _collisionIndex++;
        }
        //despawn collision when plane is far away, clear spawn list simultaneously
        void DespawnCheck()
        {
            for (int i = 0; i < spawnList.Count; i++)
            {
                _tempTrans = spawnList[i].transform;
                if (_planeZ > _tempTrans.position.z + 100)
                {
                    KPool.Despawn(spawnList[i]);
                    spawnList.Remove(spawnList[i]);
                    // Removing an entry shifts the later ones down, so i-- makes the loop check
                    // the same slot again.
                    i--;
                }
            }
        }
        //disactive collision when plane is far away, reduce spawn list traverse
        void DisactiveCheck()
        {
            for (int i = 0; i < spawnList.Count; i++)
            {
                _tempTrans = spawnList[i].transform;
                if (_planeZ > _tempTrans.position.z + 100)
                {
                    // The entry stays in spawnList; only Reset removes these.
                    spawnList[i].SetDisactive();
                }
            }
        }

        #region event handler
        void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    Reset();
                    break;
                case GameManager.GameStatusEnum.Gaming:
                    Init();
                    break;
            }
        }
        #endregion

        #region get
        //get rotateSpeed for current collision
        float GetRotateSpeed(bool mustRotate)
        {
            // Returns 0, or rotateSpeed with a random sign. When mustRotate is true,
            // RandomDifficult is not called, so _difficultChance is not refreshed.
            float rot = 0;
            if (mustRotate || RandomDifficult())
            {
                if (Random.Range(0, 2) == 1)
                {
                    rot = rotateSpeed;
                }
                else
                {
                    rot = -rotateSpeed;
                }
            }
            return rot;
        }
        #endregion

        //initialize to reset, assume use progress instead of GameManager.AverageScore
        void Init()
        {
            // _currTime is measured from this z, so every run starts at music time _timeForward
            // wherever the plane is.
            _startPlaneZ = _planeZ;
            _currBeatIndex = 0;
            _currTime = _timeForward;
            _collisionIndex = 0;
            _currCollisionIndex = 0;
            currCollision = null;
            LevelInit();
            // Puts the last spawn spawnDistanceH behind z 0, so the first gap seen in
            // SpawnCollision is _planeZ plus spawnDistanceH.
            _lastSpawnZ = -CollisionContainer.CurrLevel.spawnDistanceH;
            _spawnDistance = CollisionContainer.GetSpawnDistance();
            _difficultChance = 0;
            // The About mode gets no early spawns, and Update skips SpawnCheck for it as well.
            if (GameManager.CurrGameType != GameManager.GameTypeEnum.About)
            {
                PreSpawn();
            }
        }
        //initialize level and collision count if game over
        void LevelInit()
        {
            if (GameManager.Score > GameManager.HighestScore)
            {
                GameManager.CalAverageScore(false);
                CollisionContainer.Instance.RefreshLevelList();
            }
            CollisionContainer.Instance.RefreshLevel();
            // The cast truncates: with difficultyCount 3, Progress 0.5 gives 2, while Progress 0.4
            // gives 1.8 and so 1.
            _currDifficultCount = (int)Mathf.Lerp(1, difficultyCount, GameManager.Progress);
            // Integer Random.Range excludes its upper bound, so the defaults give 4 to 6 normal
            // collisions plus the difficult count.
            _collisionCount = Random.Range(normalCountL, normalCountH) + _currDifficultCount;
            _collisionCountIndex = 0;
        }
        //make some collisions before the plane move and show level name, prepare in advance
        void PreSpawn()
        {
            List<MusicData.Beat> beatList = AudioManager.MusicData.beatList;
            float lastZ = 0; //last z that spawn, forbid spawning dense
            for (int i = 0; i < beatList.Count; i++)
            {
                // A beat's time times gameZSpeed gives its z, for example 3 s at speed 50 gives
                // 150; the loop stops at the first beat beyond spawnZForward minus spawnDistanceL
                // and leaves later beats to SpawnCheck.
                float beatZ = beatList[i].time * PlaneController.Instance.gameZSpeed;
                if (beatZ > spawnZForward - CollisionContainer.CurrLevel.spawnDistanceL)
                {
                    break;
                }
                // A beat is used only past nearestSpawnZ and more than _spawnDistance beyond the
                // previous one; each spawn's TextSpawnCheck resets _spawnDistance, so the spacing
                // follows the new value.
                if (beatZ > nearestSpawnZ && beatZ > _spawnDistance + lastZ)
                {
                    SpawnCollision(beatZ);
                    lastZ = beatZ;
                    // Remembers the last placed beat so BeatIndexCheck continues from there.
                    _currBeatIndex = i;
                }
            }
        }
        //calculate current difficult index and draw whether collision is difficult
        bool RandomDifficult()
        {
            // _difficultChance stays 0 from Init until AverageScore exceeds normalCountL. The
            // defaults at Progress 0.5 give a 0.3 chance.
            if (GameManager.AverageScore > normalCountL)
            {
                _difficultChance = Mathf.Lerp(difficultMin, difficultMax, GameManager.Progress);
            }
            return Random.Range(0f, 1f) < _difficultChance;
        }
        //reset spawner to idle status
        void Reset()
        {
            // Time for the plane to cover spawnZForward, for example 100 / 50 = 2 s; SpawnCheck
            // adds it so beats are matched where collisions appear, not where the plane is.
            _timeForward = spawnZForward / PlaneController.Instance.gameZSpeed;
            _lastRot = 0;
            for (int i = 0; i < spawnList.Count; i++)
            {
                KPool.Despawn(spawnList[i]);
            }
            spawnList.Clear();
            _currTime = 0;
            _spawnTextFlag = false;
            CollisionContainer.Instance.RefreshLevelList();
        }
        //set rotate speed which need to rotate or difficult flag
        void SetCollisionRotate(PlaneCollision collision, bool difficult)
        {
            // With rotateSameFlag, the group's first collision draws one speed that every
            // collision of the group reuses.
            if (_collisionCountIndex == 0 && CollisionContainer.CurrLevel.rotateSameFlag)
            {
                _groupRotateSpeed = GetRotateSpeed(collision.mustRotate);
            }
            if (CollisionContainer.CurrLevel.rotateSameFlag)
            {
                collision.rotateSpeed = _groupRotateSpeed;
            }
            else if (difficult || collision.mustRotate)
            {
                // Reached only without rotateSameFlag, for collisions that passed lastFlag
                // (eligibility, not the drawn difficultFlag) or must rotate; GetRotateSpeed then
                // draws difficulty again on its own.
                collision.rotateSpeed = GetRotateSpeed(collision.mustRotate);
            }
        }
        //check spawn landmark
        void SpawnCheck()
        {
            // Example: speed 50, _timeForward 2 s and 500 units travelled give 12 s; the modulo
            // wraps this onto the looping track.
            _currTime = (_planeZ - _startPlaneZ) / PlaneController.Instance.gameZSpeed + _timeForward;
            _currTime %= AudioManager.MusicData.length;
            BeatIndexCheck(); //make sure correct beat index of music data for curr time
            _tempBeat = AudioManager.MusicData.beatList[_currBeatIndex];
            // A beat can match over several frames within 0.05s. The distance gate stops a second
            // spawn, because each spawn moves _lastSpawnZ to _planeZ.
            if (Mathf.Abs(_tempBeat.time - _currTime) < 0.05f && _planeZ > _lastSpawnZ + _spawnDistance)
            {
                if (_spawnTextFlag)
                {
                    TextSpawner.SpawnText(spawnZForward + _planeZ);
                    _spawnTextFlag = false;
                    // Moving _lastSpawnZ to textZ past the plane holds back the next collision by
                    // that extra distance.
                    _lastSpawnZ = _planeZ + textZ;
                }
                else
                {
                    SpawnCollision(spawnZForward);
                }
            }
        }
        //spawn collision
        void SpawnCollision(float posZ)
        {
            //calculate curr rotation
            float gap = _planeZ - _lastSpawnZ;
            // gap is the distance since the last spawn; it can go negative after TextSpawnCheck
            // adds intervalZ, and Mathf.Lerp then clamps to the low limits. Example: gap 40,
            // spawnDistanceH 80 and Progress 0.6 give 0.3, so rotDiff 27, a rotation from
            // lastRot-3 to lastRot+57, centerDis from 1 to 2.2 and topDownDis 2.4.
            float pillarFactor = Mathf.Min(1, gap / CollisionContainer.CurrLevel.spawnDistanceH);
            pillarFactor *= GameManager.Progress;
            float rotDiff = Mathf.Lerp(rotDiffLLimit, rotDiffHLimit, pillarFactor);
            // Rotation builds on _lastRot, so each collision turns further around z from the one
            // before.
            float currRot = Random.Range(_lastRot + rotDiff - rotRandom, _lastRot + rotDiff + rotRandom);
            _lastRot = currRot;
            Vector3 rotation = new Vector3(0, 0, currRot);
            float centerDisMax = Mathf.Lerp(centerDisLLimit, centerDisHLimit, pillarFactor);
            float centerDis = Random.Range(centerDisLLimit, centerDisMax);
            float topDownDis = Mathf.Lerp(topDownDisLLimit, topDownDisHLimit, pillarFactor);
            PlaneCollision c = null;
            bool difficultFlag = false;
            // Only the last _currDifficultCount collisions of a group may be difficult; for
            // example, with count 7 and 2 difficult, that is indexes 5 and 6.
            bool lastFlag = _collisionCountIndex >= _collisionCount - _currDifficultCount;
            if (lastFlag && RandomDifficult())
            {
                difficultFlag = true;
            }
            // The group's final collision comes from GetLast.
            if (_collisionCountIndex == _collisionCount - 1)
            {
                c = CollisionContainer.Instance.GetLast(difficultFlag);
            }
            else
            {
                c = CollisionContainer.Instance.GetCollision(difficultFlag);
            }
            // If the container returns null, nothing is placed and the group index does not
            // advance, so the next beat tries again.
            if (c != null)
            {
                // posZ is measured from the plane: spawnZForward from SpawnCheck, or the beat's z
                // in PreSpawn.
                c = KPool.Spawn(c, new Vector3(0, 0, posZ + _planeZ), Quaternion.identity);
                if (Random.Range(0, 2) == 0)
                {
                    // The random sign puts the offset on either side of the rotated axis.
                    centerDis *= -1;
                }
                Vector3 offset = Quaternion.Euler(rotation) * Vector3.up * centerDis;
                // While the touch guide shows, the first guideCollisionArr.Length collisions use
                // fixed positions and rotations and get no rotate speed from here.
                if (GameManager.ShowTouchGuide && _collisionIndex < guideCollisionArr.Length)
                {
                    offset = guideCollisionArr[_collisionIndex].pos;
                    rotation = guideCollisionArr[_collisionIndex].rot;
                }
                else
                {
                    SetCollisionRotate(c, lastFlag);
                }
                c.transform.eulerAngles = rotation;
                c.transform.position += offset;
                // The last argument is the time for the plane to reach the collision's near face:
                // posZ less its thickness, divided by gameZSpeed.
                c.Init(Mathf.Abs(centerDis), topDownDis * 0.5f, (posZ - c.thickness) / PlaneController.Instance.gameZSpeed);
                _lastSpawnZ = _planeZ;
                CollisionInit(c);
                // Comes after CollisionInit so the name records this collision's group index
                // before TextSpawnCheck advances or resets it.
                TextSpawnCheck();
            }
        }
        //when no guarantee longer threshold, add text chance
        void TextChanceAdd()
        {
            if (_currNoGuaranteeCount < textGuaranteeCount)
            {
                // The chance grows with each group missed, for example 0.3 + 3 × 0.1 = 0.6, and
                // becomes 1 once the count reaches textGuaranteeCount (5 by default).
                _currTextChance = defaultTextChance + _currNoGuaranteeCount * textChanceAcc;
            }
            else
            {
                _currTextChance = 1;
            }
        }
        //check text spawn, if not then draw chance for next procedure
        void TextSpawnCheck()
        {
            // Text is drawn only at a group's final collision. With no Void pieces unlocked, it is
            // forced in Normal and suppressed in other modes.
            if (_collisionCountIndex == _collisionCount - 1)
            {
                _spawnTextFlag = Random.Range(0f, 1f) < _currTextChance;
                if (PiecesManager.UnlockedPieceDic[GameManager.ThemeEnum.Void].Count == 0)
                {
                    if (GameManager.CurrGameType == GameManager.GameTypeEnum.Normal)
                    {
                        _spawnTextFlag = true;
                    }
                    else
                    {
                        _spawnTextFlag = false;
                    }
                }
                if (!_spawnTextFlag)
                {
                    // Without text, the gap before the next group grows by intervalZ.
                    _lastSpawnZ += intervalZ;
                    _currNoGuaranteeCount++;
                    TextChanceAdd();
                }
                else
                {
                    _currNoGuaranteeCount = 0;
                    if (textCanSpawnContinuous)
                    {
                        _currTextChance = defaultTextChance;
                    }
                    else
                    {
                        // With chance 0, the next group cannot draw text unless it is forced; a
                        // group without text then raises the chance again through TextChanceAdd.
                        _currTextChance = 0;
                    }
                }
                PlayerPrefs.SetInt("CurrNoGuaranteeCount", _currNoGuaranteeCount);
                // Starts the next group with a new level, new counts and _collisionCountIndex back
                // at 0.
                LevelInit();
            }
            else
            {
                _collisionCountIndex++;
            }
            // Spacing before the next spawn: textSpawnDistance when text is due, guideEndDistance
            // when the group index equals the guide array length, and otherwise the level's
            // distance, raised to at least 60 while the guide shows.
            if (_spawnTextFlag)
            {
                _spawnDistance = textSpawnDistance;
            }
            else if (GameManager.ShowTouchGuide && _collisionCountIndex == guideCollisionArr.Length)
            {
                _spawnDistance = guideEndDistance;
            }
            else
            {
                _spawnDistance = CollisionContainer.GetSpawnDistance();
                if (GameManager.ShowTouchGuide && _spawnDistance < 60)
                {
                    _spawnDistance = 60;
                }
            }
        }

        void Start()
        {
            Instance = this;
            GameManager.GameStatusChange += GameStatusChangeHandler;
            // Restores the streak of groups without text and sets the starting text chance from
            // it.
            _currNoGuaranteeCount = PlayerPrefs.GetInt("CurrNoGuaranteeCount", 0);
            TextChanceAdd();
        }
        void Update()
        {
            // Plane z is read every frame, even outside play, so Init sees the current position.
            _planeZ = PlaneController.Instance.transform.position.z;
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming && GameManager.CurrGameType != GameManager.GameTypeEnum.About && !GameManager.Pause && !TextSpawner.GameEndFlag)
            {
                SpawnCheck();
                // The deactivation scan runs once every 100 frames to limit how often spawnList is
                // walked.
                if (Time.frameCount % 100 == 0)
                {
                    DisactiveCheck();
                }
            }
        }
    }
}
