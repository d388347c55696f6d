/*
 * Shows a book of story pieces grouped by theme, one piece per page with a row of dots marking the
 * current page. Open picks the starting theme, loads the daily rewarded-video count from
 * PlayerPrefs and calls ChangeTheme. ChangeTheme runs DataRefresh to fill _currPieceList and
 * _currPieceIndex, restyles the bookmarks, then animates through HideBook and ShowBook, whose fade
 * ends in BookRefresh and BookTextRefresh to draw and mark the piece read. Swipes turn pages
 * through PageTurn, and a finished video unlocks a locked piece. Start must run before Open, since
 * it fetches _cg and builds the bookmark map and the 20 dots.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using I2.Loc;

using System;
using System.Collections.Generic;

namespace Weltavex
{
    public class BookWidget : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; the last started instance wins.
        /// </summary>
        public static BookWidget Instance;

        public CanvasGroup bookCG;

        /// <summary>
        /// Read by position in Start as Void, Tunnel, DeepSea, EX, so it needs at least four
        /// entries.
        /// </summary>
        public List<CanvasGroup> bookmarkCGList;

        public Text content1Text;

        public Text content2Text;

        public Text summaryText;

        public Button videoButton;

        public Image border1;

        public Image border2;

        public Sprite manCorner;

        public Sprite womanCorner;

        public Sprite thirdBorder;

        public Sprite point;

        public Sprite pointDark;

        public Sprite pointLight;

        /// <summary>
        /// Daily cap on rewarded videos; VideoButtonRefresh disables the button once _lastVideoTime
        /// reaches it on the same calendar day.
        /// </summary>
        public int maxVideoTime = 2;

        public CanvasGroup textCG;

        public Transform bookBG;

        /// <summary>
        /// Dot layout in bookBG space: left-page dot i sits at leftPointStart + i * pointInterval,
        /// so dot 3 lands at -307 + 81 = -226.
        /// </summary>
        public float pointInterval = 27;

        public float pointY = -229;

        public float leftPointStart = -307;

        public float rightPointStart = 62;

        public GameObject guideBtn;

        /// <summary>
        /// Filled once in Start; every other use indexes it by theme, so a theme missing here would
        /// throw.
        /// </summary>
        private Dictionary<GameManager.ThemeEnum, CanvasGroup> _bookmarkDic = new Dictionary<GameManager.ThemeEnum, CanvasGroup>();

        private CanvasGroup _cg;

        /// <summary>
        /// Indexes both _currPieceList and _pointList, so it must stay below 20 as well as below
        /// the list count.
        /// </summary>
        private int _currPieceIndex;

        private List<string> _currPieceList;

        /// <summary>
        /// -1 after a theme change means no earlier dot to dim and no text to fade out first.
        /// </summary>
        private int _lastPieceIndex;

        /// <summary>
        /// Null means the book has not been drawn since Open, so ChangeTheme shows it without the
        /// hide animation.
        /// </summary>
        private GameManager.ThemeEnum _lastTheme;

        /// <summary>
        /// Holds the 20 dots made by CreatePointList; slots past the theme's piece count are hidden
        /// by PointRefresh.
        /// </summary>
        private List<Image> _pointList = new List<Image>();

        private UnityRandom _random = new UnityRandom();

        private WSwipeRecognizer<WSwipeData> _swipeRec;

        private GameManager.ThemeEnum _theme;

        /// <summary>
        /// Day of the last counted video, persisted as ticks under "PieceVideoTrick"; the count
        /// itself is stored under "PieceVideoTime".
        /// </summary>
        private DateTime _lastVideoDate;

        private int _lastVideoTime;

        /// <summary>
        /// Set in Open and cleared by the first BookTextRefresh that shows the guide, so the guide
        /// plays at most once.
        /// </summary>
        private bool _guideFlag;

        public void Close()
        {
            _cg.DOFade(0, 0.5f);
            // false keeps HideBook from chaining ShowBook, so the book stays hidden after the
            // panel fades.
            HideBook(false);
            _cg.blocksRaycasts = false;
            // Undoes the registration made in each Open, so swipes stop turning pages while the
            // book is closed.
            WInputController.RemoveRecognizer(_swipeRec);
            AudioManager.PlayBookClose();
        }

        public void Open()
        {
            _cg.DOFade(1, 0.5f);
            _cg.blocksRaycasts = true;
            // Registered on every Open and removed in Close; opening twice without closing would
            // register a second recognizer.
            _swipeRec = WSwipeRecognizer<WSwipeData>.Register(SwipeCallback, false, false, 1, 0f, float.MaxValue, 1, false);
            AudioManager.PlayBookOpen();
            
            int unreadTheme = PiecesManager.GetUnreadPieceTheme();
            // -1 means no theme has an unread piece, so the book opens on the theme currently
            // being rendered.
            if (unreadTheme == -1)
            {
                _theme = RenderManager.CurrTheme;
            }
            else
            {
                _theme = (GameManager.ThemeEnum)unreadTheme;
            }
            

            
            // Forces the first ChangeTheme to call ShowBook directly instead of HideBook first.
            _lastTheme = GameManager.ThemeEnum.Null;
            // The default "0" gives DateTime tick 0 (year 1), so a first open counts as a new day.
            string date = PlayerPrefs.GetString("PieceVideoTrick", "0");
            _lastVideoDate = new DateTime(KUtils.ToLong(date));
            // On a new day the stored count is reset, so the daily cap starts over.
            if (_lastVideoDate.Date != DateTime.Now.Date)
            {
                PlayerPrefs.SetInt("PieceVideoTime", 0);
                _lastVideoTime = 0;
            }
            else
            {
                _lastVideoTime = PlayerPrefs.GetInt("PieceVideoTime", 0);
            }

            // BookRandomMove leaves the page drifted; this recentres it before the next show.
            bookBG.localPosition = Vector2.zero;

            // Runs after the date and count are loaded, since its enable check reads both.
            VideoButtonRefresh();
            ChangeTheme();
            TextSetting();

            // Set after ChangeTheme, yet it still takes effect: ShowBook reaches BookTextRefresh
            // only when its delayed fade completes, by which time the flag has been set.
            _guideFlag = (PiecesManager.UnlockedPieceCount > 1) && PlayerPrefs.GetInt("BookGuideFlag", 0) == 0;

            KPlatformNew.CheckVideoAD();
        }

        private void BookmarkRefresh()
        {
            // Each theme is handled the same way, regardless of the order of the keys.
            List<GameManager.ThemeEnum> themeList = new List<GameManager.ThemeEnum>(_bookmarkDic.Keys);
            for (var i = 0; i < themeList.Count; i++)
            {
                GameManager.ThemeEnum theme = themeList[i];
                Button btn = _bookmarkDic[theme].GetComponentInChildren<Button>();
                // Cleared every time so repeated refreshes do not stack click handlers; locked
                // themes end with none and cannot be clicked.
                btn.onClick.RemoveAllListeners();
                if (PiecesManager.UnlockedPieceDic[theme].Count > 0)
                {
                    // The lambda captures this iteration's local theme, so each bookmark switches
                    // to its own theme.
                    btn.onClick.AddListener(() =>
                    {
                        ButtonClickCallback(theme);
                    });
                    if (_theme == theme)
                    {
                        _bookmarkDic[theme].alpha = 1;
                    }
                    else
                    {
                        _bookmarkDic[theme].alpha = 0.5f;
                    }
                }
                else
                {
                    // Locked themes dim to 0.2, except EX, which is hidden outright until it has
                    // an unlocked piece.
                    if (theme == GameManager.ThemeEnum.EX)
                    {
                        _bookmarkDic[theme].alpha = 0;
                    }
                    else
                    {
                        _bookmarkDic[theme].alpha = 0.2f;
                    }
                }

            }
        }

        private void BookRandomMove()
        {
            // Picks a random target and moves there at a fixed speed: the duration is 0.4 s per
            // unit of distance, so a 5-unit hop takes 2 s. OnComplete picks the next target, so
            // the drift loops until BookRefresh kills it.
            Vector2 move = _random.PointInADisk() * 7;
            bookBG.DOLocalMove(move, Vector3.Distance(move, bookBG.localPosition) * 0.4f, false).SetEase(Ease.Linear).OnComplete(BookRandomMove);

        }

        private void BookRefresh()
        {
            // With an earlier page shown, the text fades out before the new piece is written;
            // otherwise the text is hidden and written at once.
            if (_lastPieceIndex >= 0)
            {

                textCG.DOFade(0, 0.3f).OnComplete(BookTextRefresh);
                // The dot of the page being left drops from pointLight back to the plain unlocked
                // sprite.
                _pointList[_lastPieceIndex].sprite = point;
                _pointList[_lastPieceIndex].SetNativeSize();

            }
            else
            {
                textCG.alpha = 0;
                BookTextRefresh();
            }
            _pointList[_currPieceIndex].sprite = pointLight;
            _pointList[_currPieceIndex].SetNativeSize();
            _lastPieceIndex = _currPieceIndex;

            // Kills the running drift before starting a new one, so only one BookRandomMove chain
            // runs at a time.
            bookBG.DOKill();
            BookRandomMove();
        }

        private void BookTextRefresh()
        {
            // The fade-in starts in the same frame that the new strings are set below, so the old
            // text never shows again.
            textCG.DOFade(1, 0.5f);
            GameDataEditor.GDEPieceData piece = PiecesManager.PieceDic[_currPieceList[_currPieceIndex]];
            if (!piece.IsRead)
            {
                // Viewing a piece is what marks it read, which changes what GetUnreadPieceTheme
                // and HaveUnreadPiece return on later opens.
                PiecesManager.ReadPiece(piece.Key);
            }
            // Only these three language codes are handled; any other code leaves the previous
            // page's text in place.
            switch (LocalizationManager.CurrentLanguageCode)
            {
                case "en-US":
                    content1Text.text = piece.EnglishContent1;
                    content2Text.text = piece.EnglishContent2;
                    summaryText.text = piece.EnglishSummary;
                    break;

                case "zh-CN":
                    // Both Chinese branches put the same two-character indent before the first
                    // block; English has none.
                    content1Text.text = "\u3000\u3000" + piece.ChineseContent1;
                    content2Text.text = piece.ChineseContent2;
                    summaryText.text = piece.ChineseSummary;
                    break;

                case "zh-TW":
                    content1Text.text = "　　" + piece.TraditionalContent1;
                    content2Text.text = piece.TraditionalContent2;
                    summaryText.text = piece.TraditionalSummary;
                    break;
            }

            // Character 0, 1 and 2 choose the corner art; any other value keeps the previous
            // sprites.
            switch (piece.Character)
            {
                case 0:
                    border1.sprite = womanCorner;
                    border2.sprite = womanCorner;
                    break;
                case 1:
                    border1.sprite = manCorner;
                    border2.sprite = manCorner;
                    break;
                case 2:
                    border1.sprite = thirdBorder;
                    border2.sprite = thirdBorder;
                    break;
            }

            if (_guideFlag)
            {
                guideBtn.SetActive(true);
                guideBtn.GetComponent<Animator>().Play("Guide");
                _guideFlag = false;
                PlayerPrefs.SetInt("BookGuideFlag", 1);
            }
        }

        private void ButtonClickCallback(GameManager.ThemeEnum theme)
        {
            // Clicking the bookmark of the theme already shown does nothing: no sound and no
            // reload.
            if (theme == _theme)
            {
                return;
            }
            else
            {
                _theme = theme;
                AudioManager.PlayPageTurn();
                ChangeTheme();
            }
        }

        private void ChangeTheme()
        {
            // Reloads the piece list and index first, since ShowBook and BookRefresh read both.
            DataRefresh();
            // Stops BookRefresh from dimming a dot index that belonged to the previous theme.
            _lastPieceIndex = -1;
            BookmarkRefresh();
            if (_lastTheme != GameManager.ThemeEnum.Null)
            {
                // When a book is already shown, it closes first; HideBook chains ShowBook once its
                // text fade ends.
                HideBook(true);
            }
            else
            {
                ShowBook();
            }
            _lastTheme = _theme;
        }

        private void CreatePointList()
        {
            // Ten dots per page: i below 10 goes on the left page, and the rest restart from
            // rightPointStart, so i = 12 lands at 62 + 2 * 27 = 116.
            for (var i = 0; i < 20; i++)
            {
                // The dots are parented to bookBG, so they drift with the page.
                Image img = KTransform.InstantiateGO(i.ToString(), bookBG, true, false).AddComponent<Image>();
                float posx = 0;
                if (i < 10)
                {
                    posx = leftPointStart + i * pointInterval;
                }
                else
                {
                    posx = rightPointStart + (i - 10) * pointInterval;
                }
                img.rectTransform.anchoredPosition = new Vector2(posx, pointY);
                _pointList.Add(img);
            }
        }

        private void DataRefresh()
        {
            _currPieceList = PiecesManager.GetPiecesByTheme(_theme, true);
            string unread = PiecesManager.HaveUnreadPiece(_theme);
            // With nothing unread, the book opens on the last entry, the unlocked count minus 1 (4
            // unlocked gives index 3). Otherwise it opens on the unread piece's position in the
            // list.
            if (KUtils.IsNullOrEmpty(unread))
            {
                _currPieceIndex = PiecesManager.GetUnlockedPieceCount(_theme) - 1;
            }
            else
            {
                for (int i = 0; i < _currPieceList.Count; i++)
                {
                    if (_currPieceList[i] == unread)
                    {
                        _currPieceIndex = i;
                        break;
                    }
                }
            }
        }

        private void HideBook(bool openFlag)
        {
            // The book fades in 0.15 s while squashing over 0.3 s; the 0.3 s text fade is the
            // tween that triggers the reopen.
            bookCG.DOFade(0, 0.15f);
            Tween t = textCG.DOFade(0, 0.3f);
            if (openFlag)
            {
                t.OnComplete(ShowBook);
            }
            bookCG.transform.DOScale(new Vector3(0.2f, 0.8f), 0.3f);
        }

        private void PageTurn(int pageAdd)
        {
            // Moving forward needs index < Count - pageAdd: with 5 pieces, index 3 may step to 4
            // but index 4 may not. Moving back needs index >= 1. Out-of-range swipes are silently
            // ignored.
            if ((pageAdd > 0 && _currPieceIndex < _currPieceList.Count - pageAdd)
                || (pageAdd < 0 && _currPieceIndex >= -pageAdd))
            {
                _currPieceIndex += pageAdd;
                AudioManager.PlayPageTurn();
                BookRefresh();
            }
        }

        private void PointRefresh()
        {
            for (var i = 0; i < _pointList.Count; i++)
            {
                // One dot shows per piece in the theme, locked or not. The first
                // _currPieceList.Count dots get the plain sprite and the rest pointDark; with 8
                // pieces and 3 in the list, dots 0–2 are plain, 3–7 dark and 8–19 hidden.
                _pointList[i].gameObject.SetActive(i < PiecesManager.GetPieceCount(_theme));
                if (i < _currPieceList.Count)
                {
                    _pointList[i].sprite = point;
                }
                else
                {
                    _pointList[i].sprite = pointDark;
                }
                _pointList[i].SetNativeSize();
            }
        }

        private void ShowBook()
        {
            PointRefresh();
            // Starts from invisible and a squashed 0.6 x 0.95 scale, both easing in over 0.4 s
            // after a 0.1 s delay. The fade's completion draws the page.
            bookCG.alpha = 0;
            bookCG.DOFade(1, 0.4f).OnComplete(BookRefresh).SetDelay(0.1f);
            // Kills HideBook's scale tween so it cannot finish after the reset below and leave the
            // book squashed.
            bookCG.transform.DOKill();
            bookCG.transform.localScale = new Vector2(0.6f, 0.95f);
            bookCG.transform.DOScale(Vector3.one, 0.4f).SetDelay(0.1f).SetEase(Ease.OutSine);
        }

        private void SwipeCallback(WSwipeData data)
        {
            // A left swipe moves to the next piece and a right swipe to the previous one; other
            // directions are ignored.
            if (data.direction4 == WInputController.Direction4Enum.LEFT)
            {
                PageTurn(1);
            }
            else if (data.direction4 == WInputController.Direction4Enum.RIGHT)
            {
                PageTurn(-1);
            }
        }

        private void TextSetting()
        {
            // English uses larger type with tighter line spacing; every other language shares the
            // second branch.
            if (LocalizationManager.CurrentLanguageCode.Equals("en-US"))
            {
                summaryText.fontSize = 28;
                content1Text.fontSize = 25;
                content1Text.lineSpacing = 1.2f;
                content2Text.fontSize = 25;
                content2Text.lineSpacing = 1.2f;
                content2Text.rectTransform.anchoredPosition = new Vector2(186, -15);
            }
            else
            {
                summaryText.fontSize = 24;
                content1Text.fontSize = 22;
                content1Text.lineSpacing = 1.4f;
                content2Text.fontSize = 22;
                content2Text.lineSpacing = 1.4f;
                content2Text.rectTransform.anchoredPosition = new Vector2(186, -14);
            }
            // Best-fit may only shrink text by one point below the chosen size, so English content
            // ranges from 24 to 25.
            content1Text.resizeTextMinSize = content1Text.fontSize - 1;
            content1Text.resizeTextMaxSize = content1Text.fontSize;
            content2Text.resizeTextMinSize = content2Text.fontSize - 1;
            content2Text.resizeTextMaxSize = content2Text.fontSize;
        }

        private void VideoButtonClicked()
        {
            // Music is paused for the ad and resumed first thing in the callback, whatever the
            // result code.
            AudioManager.PauseMusic(true);
            KPlatformNew.VideoAD(VideoButtonClickedCB);
        }

        private void VideoButtonClickedCB(int code, object obj)
        {
            AudioManager.PauseMusic(false);
            switch (code)
            {
                case 0:
                    // Counts the video toward today: it adds one on the same day, or starts at 1
                    // and moves the date on a new day.
                    if (DateTime.Now.Date == _lastVideoDate.Date)
                    {
                        _lastVideoTime += 1;
                    }
                    else
                    {
                        _lastVideoTime = 1;
                        _lastVideoDate = DateTime.Now;
                    }
                    PlayerPrefs.SetInt("PieceVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("PieceVideoTrick", DateTime.Now.Ticks.ToString());
                    // The unlocked piece may belong to any theme. If it is in the current one, the
                    // list and dots reload in place; otherwise ButtonClickCallback switches to its
                    // theme.
                    GameDataEditor.GDEPieceData locked = PiecesManager.GetLocked();
                    PiecesManager.UnlockPiece(locked.Key, true);
                    if (locked.TitleKey == (int)_theme)
                    {
                        DataRefresh();
                        PointRefresh();
                        AudioManager.PlayPageTurn();
                        BookRefresh();
                    }
                    else
                    {
                        ButtonClickCallback((GameManager.ThemeEnum)locked.TitleKey);
                    }
                    VideoButtonRefresh();
                    break;
                
                case 24680:
                    // Code 24680 fills today's count to maxVideoTime, so VideoButtonRefresh
                    // disables the button until the next day.
                    _lastVideoTime = maxVideoTime;
                    _lastVideoDate = DateTime.Now;
                    PlayerPrefs.SetInt("PieceVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("PieceVideoTrick", _lastVideoDate.Ticks.ToString());
                    VideoButtonRefresh();
                    break;    
            }

            // Reports every result, marking success only for code 0.
            AnalyticsManager.WatchAD("Book", code == 0);
        }

        private void VideoButtonRefresh()
        {
            // A stored date from an earlier day never blocks the button, even when the stored
            // count is at the cap.
            if ((DateTime.Now.Date == _lastVideoDate.Date && _lastVideoTime >= maxVideoTime)
                || PiecesManager.AllPieceUnlocked)
            {
                videoButton.onClick.RemoveAllListeners();
                videoButton.GetComponentInChildren<Text>().text = ScriptLocalization.Zen.NoAD;
            }
            else
            {
                videoButton.onClick.RemoveAllListeners();
                videoButton.onClick.AddListener(VideoButtonClicked);
                videoButton.GetComponentInChildren<Text>().text = ScriptLocalization.Book.AD;
            }
        }

        #region Unity函数
        private void Start()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
            // The bookmark order here fixes which bookmarkCGList entry belongs to each theme.
            _bookmarkDic.Add(GameManager.ThemeEnum.Void, bookmarkCGList[0]);
            _bookmarkDic.Add(GameManager.ThemeEnum.Tunnel, bookmarkCGList[1]);
            _bookmarkDic.Add(GameManager.ThemeEnum.DeepSea, bookmarkCGList[2]);
			_bookmarkDic.Add(GameManager.ThemeEnum.EX,bookmarkCGList[3]);
            CreatePointList();
        }
        #endregion
    }
}
