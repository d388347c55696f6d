/*
 * Drives two music sources, idle or menu music and in-game music, and fires one-shot sound effects
 * by name. It follows GameManager status changes. Idle fades the idle track in and stops game
 * music and its timer. Gaming picks a random enabled track from unlocked groups, plays it and
 * fades it in. Ending fades game music out. While gaming, a timer set to the track's data length
 * chains into a freshly picked track. Per-track enable flags persist in PlayerPrefs. Instance is
 * set in Awake, but _musicDic is only filled in Start, so lookups need Start to have run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;

namespace Weltavex
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// One playable track. SetEnable updates the field and persists it under the enum name plus
        /// "enable", for example "rainenable", as 1 or 0.
        /// </summary>
        [Serializable]
        public class Music
        {
            public MusicEnum musicEnum;
            public string name;
            public Sprite normalIcon;
            public Sprite playIcon;
            public AudioClip clip;
            public bool enable;
            public MusicData data;
            public void SetEnable(bool flag)
            {
                enable = flag;
                PlayerPrefs.SetInt(musicEnum + "enable", enable ? 1 : 0);
            }
        }

        /// <summary>
        /// A group of tracks that becomes eligible once PiecesManager.LastUnlockedTheme is at or
        /// past unlockedTheme, using enum order.
        /// </summary>
        [Serializable]
        public class MusicCFG
        {
            public MusicEnum[] musicArr;
            public GameManager.ThemeEnum unlockedTheme;
        }

        public enum MusicEnum
        {
            deepsea,
            seaSand,
            time,
            tunnel,
            voices,
            void1,
            rain,
            memories
        }

        public static AudioManager Instance;
        public Music[] musicArr;
        public MusicCFG[] CFGArr;
        public AudioClip idleClip;
        Dictionary<MusicEnum, Music> _musicDic = new Dictionary<MusicEnum, Music>();
        public AudioSource idleMusicAS;
        public AudioSource gameMusicAS;

        MusicCFG _currCFG;

        MusicEnum _currMusicEnum;

        public Sprite musicBg;

        WTimerManager.Timer _gameMusicTimer;

        /// <summary>
        /// Raised with the newly chosen track before it is assigned to the game source.
        /// </summary>
        public static System.Action<MusicEnum> MusicChange;

        static int _ClipIndex;

        /// <summary>
        /// Plane z and Time.time captured when a track starts while Gaming. They are not updated
        /// for UI previews.
        /// </summary>
        static float _MusicStartPlaneZ;
        public static float MusicStartPlaneZ { get { return _MusicStartPlaneZ; } }

        static float _MusicStartTime;
        public static float MusicStartTime { get { return _MusicStartTime; } }

        /// <summary>
        /// Builds the candidate list from enabled tracks in every unlocked group. A track listed in
        /// two unlocked groups is added twice and so doubles its odds. The list needs at least one
        /// entry, or indexing it throws.
        /// </summary>
        void ChangeMusic()
        {
            List<MusicEnum> list = new List<MusicEnum>();
            for (int i = 0; i < CFGArr.Length; i++)
            {
                bool unlocked = false;
                if (CFGArr[i].unlockedTheme <= PiecesManager.LastUnlockedTheme)
                {
                    unlocked = true;
                }
                for (int j = 0; j < CFGArr[i].musicArr.Length; j++)
                {
                    if (unlocked)
                    {
                        // Throws if a group names a track that has no entry in musicArr.
                        if (_musicDic[CFGArr[i].musicArr[j]].enable)
                        {
                            list.Add(CFGArr[i].musicArr[j]);
                        }
                    }
                }
            }

            // The int overload of Range excludes the maximum, so every index up to Count-1 can be
            // drawn.
            ChangeMusicByEnum(list[UnityEngine.Random.Range(0,list.Count)]);
        }
        void ChangeMusicByEnum(MusicEnum musicEnum)
        {
            _currMusicEnum = musicEnum;
            if (MusicChange != null)
            {
                MusicChange(musicEnum);
            }
        }

        void FadeGameMusic(float value, float duration)
        {
            // The tween runs independent of Time.timeScale, so game-music fades still progress
            // when time is slowed or paused. Idle fades use scaled time.
            gameMusicAS.DOFade(value, duration).SetUpdate(UpdateType.Normal, true);

        }
        void FadeIdleMusic(float value, float duration)
        {
            idleMusicAS.DOFade(value, duration);
        }

        void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    idleMusicAS.Play();
                    FadeIdleMusic(0.7f, 1f);

                    gameMusicAS.Stop();
                    // Removing the chain timer keeps PlayMusicCB from restarting game music in the
                    // menu.
                    if (_gameMusicTimer != null) WTimerManager.RemoveTimer(ref _gameMusicTimer);
                    break;
                case GameManager.GameStatusEnum.Gaming:
                    // The pick must happen before PlayMusic, which reads _currMusicEnum to choose
                    // the clip.
                    ChangeMusic();

                    FadeIdleMusic(0, 1f);
                    PlayMusic();
                    FadeGameMusic(1f, 1f);
                    break;
                case GameManager.GameStatusEnum.Ending:
                    idleMusicAS.Stop();
                    // The fade outlasts the end sequence by one second: an endDuration of 2 gives
                    // a 3 s fade.
                    FadeGameMusic(0, GameManager.Instance.endDuration + 1);
                    break;
            }
        }

        void Pause(bool flag)
        {
            if (flag)
            {
                idleMusicAS.Pause();
                gameMusicAS.Pause();
            }
            else
            {
                idleMusicAS.UnPause();
                gameMusicAS.UnPause();
            }
        }

        /// <summary>
        /// Only while Gaming does it schedule the next track, record the start position and time,
        /// and show the music widget. Calls from the UI just play the clip.
        /// </summary>
        void PlayMusic()
        {
            gameMusicAS.clip = _musicDic[_currMusicEnum].clip;
            gameMusicAS.Play();
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                // The callback fires after data.length seconds, not when the AudioSource reports
                // the clip has ended.
                _gameMusicTimer = WTimerManager.AddTimer(_musicDic[_currMusicEnum].data.length, PlayMusicCB, this);
                _MusicStartPlaneZ = PlaneController.Instance.transform.position.z;
                _MusicStartTime = Time.time;

                GameWidget.Instance.ShowMusic(_musicDic[_currMusicEnum]);
            }
        }
        /// <summary>
        /// Still gaming: a new track is picked. Otherwise the same clip replays, and PlayMusic sets
        /// no new timer.
        /// </summary>
        void PlayMusicCB(WSimpleBundle bundle)
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                ChangeMusic();
            }
            PlayMusic();
        }

        void Awake()
        {
            Instance = this;
        }
        void Start()
        {
            GameManager.GameStatusChange += GameStatusChangeHandler;
            GameManager.GamePause += Pause;

            for (int i = 0; i < musicArr.Length; i++)
            {
                _musicDic.Add(musicArr[i].musicEnum, musicArr[i]);

                // The default of 1 means tracks are enabled until turned off.
                musicArr[i].enable = PlayerPrefs.GetInt(musicArr[i].musicEnum + "enable", 1) == 1;
            }
        }

        public static MusicData MusicData
        {
            get
            {
                return Instance._musicDic[Instance._currMusicEnum].data;
            }
        }

        /// <summary>
        /// Linear search over musicArr, so it works even before Start has built _musicDic. Returns
        /// null if the track is not found.
        /// </summary>
        public static Music GetMusic(MusicEnum music)
        {
            for (int i = 0; i < Instance.musicArr.Length; i++)
            {
                if (Instance.musicArr[i].musicEnum == music)
                {
                    return Instance.musicArr[i];
                }
            }
            return null;
        }

        public static void PauseMusic(bool flag)
        {
            Instance.Pause(flag);
        }

        public static void PlayBookClose()
        {
            AudioController.Play("BookClose");
        }
        public static void PlayBookOpen()
        {
            AudioController.Play("BookOpen");
        }
        public static void PlayButton()
        {
            AudioController.Play("Button");
        }
        public static void PlayButtonTurn(bool flag)
        {
            if (flag)
            {
                AudioController.Play("ButtonTurn");
            }
            else
            {
                AudioController.Play("Button");
            }
        }
        public static void PlayGetPiece()
        {
            AudioController.Play("GetPiece");
        }

        /// <summary>
        /// Previews a track: it becomes the current track and crossfades from idle music. Outside
        /// Gaming no chain timer is set.
        /// </summary>
        public static void PlayMusicInUI(MusicEnum music)
        {
            Instance._currMusicEnum = music;
            Instance.PlayMusic();
            Instance.FadeIdleMusic(0f, 1f);
            Instance.FadeGameMusic(1f, 1f);
        }

        public static void PlayPageTurn()
        {
            AudioController.Play("PageTurn");
        }
        public static void PlayThrough()
        {
            AudioController.Play("Through", PlaneController.RewindSpeedRatio);
        }
        public static void PlayWhale()
        {
            AudioController.Play("Whale");
        }
        public static void PlayWidget()
        {
            AudioController.Play("Widget");
        }

        /// <summary>
        /// Reverses the preview fades. The game source is faded to zero, not stopped.
        /// </summary>
        public static void StopMusicInUI()
        {
            Instance.FadeIdleMusic(0.7f, 1f);
            Instance.FadeGameMusic(0f, 1f);
        }
    }
}
