/*
 * Holds the game's shared state in statics and runs its status machine: Init, then Idle, Gaming,
 * Ending and back to Idle. Each transition method (Game, End, Idle, InitIdle) acts only from
 * certain statuses. It updates _Status first and then raises GameStatusChange, which components
 * such as CurveManager and FollowCamera subscribe to in Start. Scores, round count, voyage and
 * unlock flags load from PlayerPrefs in Awake and are written back as they change. Update moves
 * Init to Idle, ramps Progress while Gaming and adds to the voyage totals.
 */
using System;
using System.Timers;
using DG.Tweening;
using UnityEngine;
using VacuumShaders.CurvedWorld;
using Timer = System.Timers.Timer;

namespace Weltavex
{
    /// <summary>
    /// With this attribute, Awake, OnEnable and Update also run in the editor, so Update does its
    /// work only when Application.isPlaying.
    /// </summary>
    [ExecuteInEditMode]
    public class GameManager : MonoBehaviour
    {
        public enum GameTypeEnum
        {
            Normal,
            Zen,
            About,
            TouchGuide
        }
        public enum PlaneEnum
        {
            Loner
        }
        public enum GameStatusEnum
        {
            Idle,
            Gaming,
            Ending,
            Init
        }

        /// <summary>
        /// Void, Tunnel and DeepSea are 0 to 2, Null is 7 and EX follows as 8. The extension
        /// methods below therefore step the first three by arithmetic but reach EX, and leave it,
        /// by name.
        /// </summary>
        public enum ThemeEnum
        {
            Void,
            Tunnel,
            DeepSea,
            Null=7,
            EX
        }
        
        public const string Simplified_Chinese = "zh-CN";
        public const string Chinese_Traditional = "zh-TW";
        public const string American_English = "en-US";
        
        public static GameManager Instance;
        public bool changeColor = false;
        public bool ZenUnlockFlagForTest = false;
        public bool TouchGuideFlagForTest = false;
        /// <summary>
        /// End sets this from PlaneController.EndSet before the Ending event is raised, and
        /// FollowCamera reads it for its shake length.
        /// </summary>
        [HideInInspector]
        public float endDuration = 2f;
        public float endMinDuration = 3f;
        public float endMaxDuration = 5f;
        public float startDuration = 1f;
        public float progressIncreaseSpeed = 0.01f;
        public float voyageFactor = 0.01f;
		public string version = "1.1.0";

        public static Action<bool> GamePause;
        public static Action<GameStatusEnum> GameStatusChange;
        private static float _AverageScore;
        private static GameTypeEnum _GameType;
        /// <summary>
        /// Starting at Init makes the first playing Update call InitIdle.
        /// </summary>
        private static GameStatusEnum _Status = GameStatusEnum.Init;
        private static bool _Pause = false;
        private static int _RoundNum;
        private static int _Score;
        private static bool _TouchGuideFlag;
        private static bool _ZenUnlockFlag;
        public static int HighestScore;
        public static float Progress;
        public static bool ShowTouchGuide;
        public static float SingleVoyage;
        public static float Voyage;
        public static float AverageScore
        {
            get { return _AverageScore; }
            set { _AverageScore = value; }
        }

        /// <summary>
        /// Assignment only stores the type; no event is raised.
        /// </summary>
        public static GameTypeEnum CurrGameType
        {
            get { return _GameType; }
            set
            {
                if (_GameType != value)
                {
                    _GameType = value;
                }
            }
        }

        public static GameStatusEnum CurrStatus
        {
            get { return _Status; }
        }

        public static bool Pause
        {
            get { return _Pause; }
            set
            {
                // Changes are accepted only while Gaming and only when the value differs. Pausing
                // outside a round, as from OnApplicationPause, does nothing.
                if (_Status == GameStatusEnum.Gaming && value != _Pause)
                {
                    _Pause = value;
                    if (_Pause)
                    {
                        
                        Time.timeScale = 0;
                    }
                    else
                    {
                        Time.timeScale = 1;
                    }
                    
                    if (GamePause != null)
                    {
                        GamePause.Invoke(_Pause);
                    }
                }
            }
        }

        public static int Score
        {
            get { return _Score; }
            set { _Score = value; }
        }

        /// <summary>
        /// Writes to PlayerPrefs only on change. Awake loads the backing field directly, so loading
        /// does not write the value back.
        /// </summary>
        public static bool ZenUnlockFlag
        {
            get { return _ZenUnlockFlag; }
            set
            {
                if (value != _ZenUnlockFlag)
                {
                    _ZenUnlockFlag = value;
                    PlayerPrefs.SetInt("ZenUnlockFlag", value ? 1 : 0);
                }
            }
        }

        void Awake()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            HighestScore = PlayerPrefs.GetInt("HighestScore", 0);
            _AverageScore = PlayerPrefs.GetFloat("AverageScore", 0);
            _RoundNum = PlayerPrefs.GetInt("RoundNum", 0);
            Voyage = PlayerPrefs.GetFloat("Voyage", 0);
            _ZenUnlockFlag = PlayerPrefs.GetInt("ZenUnlockFlag", 0) == 1;
            _TouchGuideFlag = PlayerPrefs.GetInt("TouchGuideFlag", 0) == 1;
        }

        void OnEnable()
        {
            Instance = this;
        }

        void Start()
        {
            if (SystemInfo.deviceModel.Contains("Meizu"))//魅族不支持横屏，实在搞不明白它是怎么想的
            {
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToLandscapeRight = false;
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                // Only Voyage is saved here; the other persisted values are saved when a round
                // ends or a flag changes.
                PlayerPrefs.SetFloat("Voyage", Voyage);
                if (!Pause)
                {
                    Pause = true;
                }
            }
        }

        void Update()
        {
            if (Application.isPlaying)
            {
                // Every Start has run by the first Update, so InitIdle can reach CurveManager.Instance.
                if (CurrStatus == GameStatusEnum.Init)
                {
                    InitIdle();
                }
                if (CurrStatus == GameStatusEnum.Gaming)
                {
                    // Progress rises by progressIncreaseSpeed per second and is clamped at 1. At
                    // 0.01 it takes 100 seconds of play to reach 1.
                    if (Progress < 1)
                    {
                        Progress += progressIncreaseSpeed * Time.deltaTime;
                    }
                    else
                    {
                        Progress = 1;
                    }
                }

                // Both voyage totals grow in every status but Ending, scaled by plane speed and
                // voyageFactor. A speed of 20 for one second at 0.01 adds 0.2.
                if (CurrStatus != GameStatusEnum.Ending)
                {
                    Voyage += PlaneController.CurrSpeed * Time.deltaTime*voyageFactor;
                    SingleVoyage += PlaneController.CurrSpeed * Time.deltaTime*voyageFactor;
                }
            }
        }

        /// <summary>
        /// Keeps a running mean over rounds: an average of 50 over 4 rounds plus a score of 100
        /// gives (200 + 100) / 5 = 60. With save false, the mean that includes this score is kept
        /// only in memory. With save true, the stored average is reloaded first so an earlier
        /// preview isn't counted twice, and the round count and average are persisted.
        /// </summary>
        public static void CalAverageScore(bool save)
        {
            if (save)
            {
                _AverageScore = PlayerPrefs.GetFloat("AverageScore", 0);
            }

            _AverageScore = (_AverageScore * _RoundNum + Score) / (_RoundNum + 1);
            if (save)
            {
                _RoundNum += 1;
                PlayerPrefs.SetFloat("AverageScore", _AverageScore);
                PlayerPrefs.SetInt("RoundNum", _RoundNum);
            }

        }

        public static void End(string endReason)
        {
            if (_Status == GameStatusEnum.Gaming)
            {
                // The touch guide is marked as done once, at the end of a TouchGuide round or a
                // Normal round played with touch input.
                if (!_TouchGuideFlag)
                {
                    if (_GameType == GameTypeEnum.TouchGuide ||
                        (_GameType== GameTypeEnum.Normal && InputManager.InputType==InputManager.inputTypeEnum.Touch))
                    {
                        _TouchGuideFlag = true;
                        PlayerPrefs.SetInt("TouchGuideFlag", 1);
                    }
                }
                
                // Status changes first, so the Gaming guard rejects any further End call, and
                // endDuration is ready before listeners read it.
                _Status = GameStatusEnum.Ending;
                Instance.endDuration = PlaneController.Instance.EndSet();
                if (Score > HighestScore)
                {
                    HighestScore = Score;
                    PlayerPrefs.SetInt("HighestScore", HighestScore);
                }

                CalAverageScore(true);
                AnalyticsManager.EndAGame(RenderManager.CurrTheme,_GameType, endReason, Score);
                if (GameStatusChange != null)
                {
                    GameStatusChange.Invoke(_Status);
                }
            }
        }

        public static void Game(GameTypeEnum type)
        {
            if (_Status == GameStatusEnum.Idle)
            {
                Progress = 0;
                _Status = GameStatusEnum.Gaming;
                _GameType = type;
                // The guide shows in every TouchGuide round, and in Normal rounds with touch input
                // until the guide has been marked done.
                ShowTouchGuide = false;
                
                switch (type)
                {
                    case GameTypeEnum.Normal:
                        if (!_TouchGuideFlag && InputManager.InputType == InputManager.inputTypeEnum.Touch)
                        {
                            ShowTouchGuide = true;
                        }
                        break;
                    
                    case GameTypeEnum.TouchGuide:
                        ShowTouchGuide = true;
                        break;
                }

                SingleVoyage = 0f;
                AnalyticsManager.StartAGame(RenderManager.CurrTheme,type);
                if (GameStatusChange != null)
                {
                    GameStatusChange.Invoke(_Status);
                }
            }
        }

        public static void Idle()
        {
            if (_Status == GameStatusEnum.Ending || _Status == GameStatusEnum.Init)
            {
                if (_Status == GameStatusEnum.Init)
                {
                    // On the first start, OldPayFlag is stored once as 1 or -1 depending on
                    // whether Zen was already unlocked; a stored nonzero value is left unchanged.
                    if (PlayerPrefs.GetInt("OldPayFlag", 0) == 0)
                    {
                        if (ZenUnlockFlag)
                        {
                            PlayerPrefs.SetInt("OldPayFlag", 1);
                        }
                        else
                        {
                            PlayerPrefs.SetInt("OldPayFlag", -1);
                        }
                    }

                    // Zen mode is unlocked at startup if the piece keyed "1220" is already
                    // unlocked, and MainWidget.UnlockShowFlag is raised.
                    if (!ZenUnlockFlag && PiecesManager.IsPieceUnlocked("1220"))
                    {
                        ZenUnlockFlag = true;
                        MainWidget.UnlockShowFlag = true;

                    }
                }
                
                _Status = GameStatusEnum.Idle;
                // Listeners are notified before Score is reset and timeScale restored, so they
                // still see the last round's Score.
                if (GameStatusChange != null)
                {
                    GameStatusChange.Invoke(_Status);
                }
                
                Score = 0;
                Time.timeScale = 1;
            }
        }

        public static void InitIdle()
        {
            if (_Status == GameStatusEnum.Init)
            {
                // The theme and the first curve bend are applied only when leaving Init. Idle()
                // below is called either way and acts only from Ending or Init.
                RenderManager.ChangeTheme(RenderManager.CurrTheme);
                CurveManager.Instance.ChangeImmediately();
            }
            Idle();
        }
    }
    
    public static class ThemeEnumUtils
    {
        /// <summary>
        /// Steps forward from Void to Tunnel, DeepSea and EX. EX stays EX, Null is unchanged, and
        /// values without a case pass through.
        /// </summary>
        public static GameManager.ThemeEnum ThemeAdd(this GameManager.ThemeEnum theme)
        {
            switch (theme)
            {
                case GameManager.ThemeEnum.Null:
                    
                    break;
                case GameManager.ThemeEnum.Void:
                case GameManager.ThemeEnum.Tunnel:
                    theme += 1;
                    break;
                case GameManager.ThemeEnum.DeepSea:
                case GameManager.ThemeEnum.EX:
                    theme = GameManager.ThemeEnum.EX;
                    break;
            }

            return theme;
        }
        
        /// <summary>
        /// Steps back from EX to DeepSea, Tunnel and Void, with Void and Null unchanged.
        /// </summary>
        public static GameManager.ThemeEnum ThemeMinus(this GameManager.ThemeEnum theme)
        {
            switch (theme)
            {
                case GameManager.ThemeEnum.Void:
                case GameManager.ThemeEnum.Null:
                    
                    break;
                case GameManager.ThemeEnum.Tunnel:
                case GameManager.ThemeEnum.DeepSea:
                    theme -= 1;
                    break;
                case GameManager.ThemeEnum.EX:
                    theme = GameManager.ThemeEnum.DeepSea;
                    break;
            }

            return theme;
        }
    }
}
