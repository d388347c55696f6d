using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// The story pieces of the data file, loaded on first use: the collectible ones in the order they are
    /// collected, and the credits (about) ones apart. A piece's unlocked and read state are its GDE fields,
    /// kept in PlayerPrefs; Save writes them to disk.
    /// </summary>
    public class PiecesManager
    {
        public const string LastPieceKey = "1220";
        private const string _DataFile = "gde_data";

        private static Dictionary<string, GDEPieceData> _PieceDic;
        private static List<GDEPieceData> _PieceList;
        private static List<GDEPieceData> _AboutList;
        private static Dictionary<GameManager.ThemeEnum, List<string>> _UnlockedPieceDic;
        private static GameManager.ThemeEnum _LastUnlockedTheme;
        private static bool _NewThemeUnlockFlag;

        public static Dictionary<string, GDEPieceData> PieceDic
        {
            get { Load(); return _PieceDic; }
        }

        public static int PieceCount
        {
            get { Load(); return _PieceList.Count; }
        }

        /// <summary>
        /// Theme -> keys of its unlocked pieces, for Void, Tunnel, DeepSea and EX.
        /// </summary>
        public static Dictionary<GameManager.ThemeEnum, List<string>> UnlockedPieceDic
        {
            get { Load(); return _UnlockedPieceDic; }
        }

        public static int UnlockedPieceCount
        {
            get
            {
                int count = 0;
                foreach (List<string> keys in UnlockedPieceDic.Values)
                {
                    count += keys.Count;
                }
                return count;
            }
        }

        public static bool AllPieceUnlocked
        {
            get { return GetLocked() == null; }
        }

        /// <summary>
        /// The theme of the furthest unlocked piece; Null while none is unlocked.
        /// </summary>
        public static GameManager.ThemeEnum LastUnlockedTheme
        {
            get { Load(); return _LastUnlockedTheme; }
        }

        /// <summary>
        /// Raised when an unlocked piece moves LastUnlockedTheme; UIManager clears it once it has switched
        /// to the new theme.
        /// </summary>
        public static bool NewThemeUnlockFlag
        {
            get { return _NewThemeUnlockFlag; }
            set { _NewThemeUnlockFlag = value; }
        }

        /// <summary>
        /// The last piece has been collected: the story has ended.
        /// </summary>
        public static bool GameEndFlag
        {
            get { return IsPieceUnlocked(LastPieceKey); }
        }

        public static int AboutPieceCount
        {
            get { Load(); return _AboutList.Count; }
        }

        public static GDEPieceData GetAbout(int index)
        {
            Load();
            return _AboutList[index];
        }

        public static int GetPieceCount(GameManager.ThemeEnum theme)
        {
            return GetPiecesByTheme(theme, false).Count;
        }

        public static int GetUnlockedPieceCount(GameManager.ThemeEnum theme)
        {
            return GetPiecesByTheme(theme, true).Count;
        }

        /// <summary>
        /// The keys of the theme's pieces (only the unlocked ones if asked) in collection order.
        /// </summary>
        public static List<string> GetPiecesByTheme(GameManager.ThemeEnum theme, bool unlockedOnly)
        {
            Load();
            List<string> keys = new List<string>();
            for (int i = 0; i < _PieceList.Count; i++)
            {
                GDEPieceData piece = _PieceList[i];
                if (piece.TitleKey == (int)theme && (!unlockedOnly || IsPieceUnlocked(piece.Key)))
                {
                    keys.Add(piece.Key);
                }
            }
            return keys;
        }

        public static bool HavePiece()
        {
            return UnlockedPieceCount > 0;
        }

        public static bool IsPieceUnlocked(string key)
        {
            Load();
            GDEPieceData piece;
            if (!_PieceDic.TryGetValue(key, out piece))
            {
                return false;
            }
            return _UnlockedPieceDic[(GameManager.ThemeEnum)piece.TitleKey].Contains(key);
        }

        /// <summary>
        /// True until the piece has been read, locked or not.
        /// </summary>
        public static bool IsPieceUnread(string key)
        {
            Load();
            return _PieceDic.ContainsKey(key) && !_PieceDic[key].IsRead;
        }

        /// <summary>
        /// The key of the first unlocked piece not yet read, or empty.
        /// </summary>
        public static string HaveUnreadPiece()
        {
            GDEPieceData piece = GetUnreadPiece(GameManager.ThemeEnum.Null);
            return piece == null ? string.Empty : piece.Key;
        }

        /// <summary>
        /// The key of the theme's first unlocked piece not yet read, or empty.
        /// </summary>
        public static string HaveUnreadPiece(GameManager.ThemeEnum theme)
        {
            GDEPieceData piece = GetUnreadPiece(theme);
            return piece == null ? string.Empty : piece.Key;
        }

        /// <summary>
        /// The theme (as int) of the first unlocked piece not yet read, or -1.
        /// </summary>
        public static int GetUnreadPieceTheme()
        {
            GDEPieceData piece = GetUnreadPiece(GameManager.ThemeEnum.Null);
            return piece == null ? -1 : piece.TitleKey;
        }

        /// <summary>
        /// The next piece to collect, or null once all are unlocked.
        /// </summary>
        public static GDEPieceData GetLocked()
        {
            Load();
            for (int i = 0; i < _PieceList.Count; i++)
            {
                if (!IsPieceUnlocked(_PieceList[i].Key))
                {
                    return _PieceList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A random unlocked piece, or null while none is.
        /// </summary>
        public static GDEPieceData GetUnlocked()
        {
            Load();
            List<GDEPieceData> unlocked = new List<GDEPieceData>();
            for (int i = 0; i < _PieceList.Count; i++)
            {
                if (IsPieceUnlocked(_PieceList[i].Key))
                {
                    unlocked.Add(_PieceList[i]);
                }
            }
            if (unlocked.Count == 0)
            {
                return null;
            }
            return unlocked[Random.Range(0, unlocked.Count)];
        }

        /// <summary>
        /// True only when this unlocks a collectible piece now; about pieces and pieces already unlocked
        /// return false. The theme's achievement is given the theme's unlocked count as its steps.
        /// </summary>
        public static bool UnlockPiece(string key, bool isAD = false)
        {
            Load();
            if (!_PieceDic.ContainsKey(key) || IsPieceUnlocked(key))
            {
                return false;
            }
            GDEPieceData piece = _PieceDic[key];
            GameManager.ThemeEnum theme = (GameManager.ThemeEnum)piece.TitleKey;
            piece.IsUnlocked = true;
            _UnlockedPieceDic[theme].Add(key);

            GameManager.ThemeEnum lastTheme = FurthestUnlockedTheme();
            if (lastTheme != _LastUnlockedTheme)
            {
                _LastUnlockedTheme = lastTheme;
                _NewThemeUnlockFlag = true;
            }

            AnalyticsManager.CollectAPiece(key, isAD);
            KPlatformNew.CompleteAchievement((KPlatformNew.AchievementEnum)theme, _UnlockedPieceDic[theme].Count);
            return true;
        }

        public static void ReadPiece(string key)
        {
            Load();
            if (_PieceDic.ContainsKey(key))
            {
                _PieceDic[key].IsRead = true;
            }
        }

        /// <summary>
        /// Writes the progress (the pieces' PlayerPrefs fields) to disk.
        /// </summary>
        public static void Save()
        {
            PlayerPrefs.Save();
        }

        private static GameManager.ThemeEnum FurthestUnlockedTheme()
        {
            GameManager.ThemeEnum theme = GameManager.ThemeEnum.Null;
            for (int i = 0; i < _PieceList.Count; i++)
            {
                if (IsPieceUnlocked(_PieceList[i].Key))
                {
                    theme = (GameManager.ThemeEnum)_PieceList[i].TitleKey;
                }
            }
            return theme;
        }

        /// <summary>
        /// Null as theme looks through every theme.
        /// </summary>
        private static GDEPieceData GetUnreadPiece(GameManager.ThemeEnum theme)
        {
            Load();
            for (int i = 0; i < _PieceList.Count; i++)
            {
                GDEPieceData piece = _PieceList[i];
                if ((theme == GameManager.ThemeEnum.Null || piece.TitleKey == (int)theme)
                    && IsPieceUnlocked(piece.Key) && !piece.IsRead)
                {
                    return piece;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs once per run (statics cleared start it again): reads the data file and the pieces' saved
        /// state from PlayerPrefs.
        /// </summary>
        private static void Load()
        {
            if (_PieceDic != null)
            {
                return;
            }
            GDEDataManager.Init(_DataFile);
            _PieceDic = new Dictionary<string, GDEPieceData>();
            _PieceList = new List<GDEPieceData>();
            _AboutList = new List<GDEPieceData>();
            _UnlockedPieceDic = new Dictionary<GameManager.ThemeEnum, List<string>>();
            _UnlockedPieceDic.Add(GameManager.ThemeEnum.Void, new List<string>());
            _UnlockedPieceDic.Add(GameManager.ThemeEnum.Tunnel, new List<string>());
            _UnlockedPieceDic.Add(GameManager.ThemeEnum.DeepSea, new List<string>());
            _UnlockedPieceDic.Add(GameManager.ThemeEnum.EX, new List<string>());

            List<string> keys;
            GDEDataManager.GetAllDataKeysBySchema("Piece", out keys);
            for (int i = 0; i < keys.Count; i++)
            {
                GDEPieceData piece = new GDEPieceData(keys[i]);
                _PieceDic.Add(piece.Key, piece);
                _PieceList.Add(piece);
                if (piece.IsUnlocked)
                {
                    _UnlockedPieceDic[(GameManager.ThemeEnum)piece.TitleKey].Add(piece.Key);
                }
            }
            GDEDataManager.GetAllDataKeysBySchema("AboutPiece", out keys);
            for (int i = 0; i < keys.Count; i++)
            {
                _AboutList.Add(new GDEPieceData(keys[i]));
            }
            _LastUnlockedTheme = FurthestUnlockedTheme();
        }
    }
}
