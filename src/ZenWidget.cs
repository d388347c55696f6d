/*
 * Runs the panel that gates Zen mode. Open fades the panel in, spins the point ring and shows the
 * first-open hint. Then it branches on GameManager.ZenUnlockFlag: unlocked shows the start button,
 * locked shows the buy and video masks. Store, WX and ZFB purchases all report to
 * BuyButtonClickedCB. On success it sets the unlock flag, closes the masks and reveals the start
 * button half a second later. Rewarded videos are capped per calendar day using two PlayerPrefs
 * keys: the count and the ticks of the last recorded watch. Start caches the child buttons, texts
 * and canvas groups that every other method uses.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    public class ZenWidget : MonoBehaviour
    {
        /// <summary>
        /// Product id sent by all three purchase calls and by the business analytics event on
        /// success.
        /// </summary>
        public const string Purchase_ID = "com.weltavex.fly.zen6";
        /// <summary>
        /// Rewarded videos allowed per calendar day before the video button stops responding.
        /// </summary>
        public int maxVideoTime = 3;
        public RectTransform buyMask;
        public RectTransform videoMask;
        public RectTransform WXMask;
        public RectTransform ZFBMask;
        public Transform pointParent;
        public Button hintButton;
        public RectTransform hintBg;
        public Text buyHintText;
        public Button startBtn;

        private CanvasGroup _cg;
        /// <summary>
        /// Day of the last recorded video, restored from the stored ticks in LockInit.
        /// </summary>
        private DateTime _lastVideoDate;
        /// <summary>
        /// Videos watched on _lastVideoDate.
        /// </summary>
        private int _lastVideoTime;
        private Text _buyText;
        private Text _videoText;
        private Button _videoButton;
        private Button _buyButton;
        private Button _WXButton;
        private Button _ZFBButton;
        private CanvasGroup _buyCG;
        private CanvasGroup _videoCG;
        private CanvasGroup _WXCG;
        private CanvasGroup _ZFBCG;
        private bool _hintShowFlag;
        private Image _hintIcon;
        private WTimerManager.Timer _hintTimer;
        private Animator _startBtnAnim;

        public static ZenWidget Instance;
        /// <summary>
        /// When Price is null, LockInit shows a fixed price label instead.
        /// </summary>
        public static string Price;
        public static string Currency;

        public void Close()
        {
            _cg.DOFade(0, 0.5f);
            _cg.blocksRaycasts = false;

            AudioManager.PlayWidget();

            // All four masks are closed whether or not they were opened, and the hint is hidden,
            // which also cancels its auto-hide timer.
            CloseMask(WXMask, _WXCG);
            CloseMask(ZFBMask, _ZFBCG);
            CloseMask(buyMask, _buyCG);
            CloseMask(videoMask, _videoCG);
            HintHide();
        }

        public void Open()
        {
            _cg.DOFade(1, 0.5f);
            _cg.blocksRaycasts = true;

            AudioManager.PlayWidget();

            // Killing the old rotation first keeps repeated opens from stacking tweens.
            // Incremental loops add another -180 each cycle, so the ring keeps turning.
            pointParent.DOKill();
            pointParent.localEulerAngles = Vector3.zero;
            pointParent.DOLocalRotate(new Vector3(0, 0, -180), 30, RotateMode.Fast)
                       .SetEase(Ease.InOutBounce).SetLoops(-1, LoopType.Incremental);

            buyHintText.text = ScriptLocalization.Zen.BuyHint;

            if (GameManager.ZenUnlockFlag)
            {
                UnlockInit();
            }
            else
            {
                LockInit();
            }

            // The hint shows on the first open only, then the stored flag suppresses it.
            if (PlayerPrefs.GetInt("ZenHint", 0) == 0)
            {
                HintShow();
                PlayerPrefs.SetInt("ZenHint", 1);
            }

            KPlatformNew.CheckVideoAD();
        }

        private void BuyButtonClicked()
        {
            IndicatorWidget.Instance.Open();
            KPlatformNew.Purchase(Purchase_ID, BuyButtonClickedCB);
        }

        private void BuyButtonClickedCB(int code, object obj)
        {
            IndicatorWidget.Instance.Close();
            // Analytics below records every code, including cancel.
            switch (code)
            {
                case 0: // 购买成功
                    GameManager.ZenUnlockFlag = true;
                    // Input is blocked for the 0.5 second mask fade; BuyFadeCB turns it back on
                    // and shows the start button.
                    _cg.blocksRaycasts = false;

                    CloseMask(buyMask, _buyCG);
                    CloseMask(videoMask, _videoCG);
                    WTimerManager.AddTimer(0.5f, BuyFadeCB, this);

                    AnalyticsManager.BusinessEvent(Currency, Purchase_ID);

                    break;
                case 13579: // 购买操作被主动取消
                    break;
                default: 	// 购买失败
                    KPlatformNew.Toast(ScriptLocalization.BuyFailHint + code);
                    break;
            }
            AnalyticsManager.Purchase(code);
        }

        private void BuyFadeCB(WSimpleBundle bundle)
        {
            _cg.blocksRaycasts = true;
            UnlockInit();
        }

        private void CloseMask(RectTransform mask, CanvasGroup cg)
        {
            // Killing earlier tweens stops a running OpenMask fade from overriding this one; the
            // mask is deactivated only after its fade ends.
            cg.DOKill();
            cg.DOFade(0, 0.5f).OnComplete(() => { mask.gameObject.SetActive(false); });
            cg.blocksRaycasts = false;
        }

        private void HintButtonClicked()
        {
            if (_hintShowFlag)
            {
                HintHide();
            }
            else
            {
                HintShow();
            }
        }

        /// <summary>
        /// Slides the hint background to y over 1 second and sets the icon alpha over 0.2 seconds;
        /// hidden uses 76 and 0.7, shown uses -97 and 0.9.
        /// </summary>
        private void HintChange(float y, float alpha)
        {
            hintBg.DOKill();
            hintBg.DOAnchorPosY(y, 1).SetEase(Ease.InOutCubic);
            _hintIcon.DOKill();
            Color c = Color.white;
            c.a = alpha;
            _hintIcon.DOColor(c, 0.2f);
        }

        private void HintHide()
        {
            HintChange(76, 0.7f);

            _hintShowFlag = false;

            if (_hintTimer != null)
            {
                WTimerManager.RemoveTimer(ref _hintTimer);
            }
        }

        private void HintHideDelay(WSimpleBundle bundle)
        {
            HintHide();
        }

        private void HintShow()
        {
            HintChange(-97, 0.9f);

            _hintShowFlag = true;

            // Auto-hides after 4 seconds; an earlier HintHide removes this timer.
            _hintTimer = WTimerManager.AddTimer(4, HintHideDelay, this);
        }

        private void LockInit()
        {
            OpenMask(buyMask, _buyCG);
            OpenMask(videoMask, _videoCG);

            // Stores DateTime ticks as a string; the default "0" gives the minimum DateTime, which
            // never matches today, so a first run starts at zero.
            string weekkey = PlayerPrefs.GetString("ZenVideoTrick", "0");
            _lastVideoDate = new DateTime(weekkey.ToLong());
            // A new day resets the count: three videos yesterday become zero today.
            if (_lastVideoDate.Date != DateTime.Now.Date)
            {
                PlayerPrefs.SetInt("ZenVideoTime", 0);
                _lastVideoTime = 0;
            }
            else
            {
                _lastVideoTime = PlayerPrefs.GetInt("ZenVideoTime", 0);
            }
            _buyText.text = (Price == null ? "￥6.00" : Price) + ScriptLocalization.Zen.Buy;

            VideoButtonRefresh();
        }

        private void OpenMask(RectTransform mask, CanvasGroup cg)
        {
            mask.DOKill();
            mask.gameObject.SetActive(true);
            // The mask grows from zero to 320 wide at a fixed height of 200 while fading in over
            // 0.6 seconds.
            mask.sizeDelta = new Vector2(0, 200);
            mask.DOSizeDelta(new Vector2(320, 200), 0.6f).SetEase(Ease.InQuad);
            cg.DOKill();
            cg.alpha = 0;
            cg.blocksRaycasts = true;
            cg.DOFade(1, 0.6f).SetEase(Ease.InQuad);
        }

        private void StartBtnClicked()
        {
            // Starts the game in Zen mode right after closing the panel.
            _startBtnAnim.Play("Click");
            Close();
            GameManager.Game(GameManager.GameTypeEnum.Zen);
        }

        private void UnlockInit()
        {
            startBtn.gameObject.SetActive(true);
            CanvasGroup cg = startBtn.GetComponent<CanvasGroup>();
            cg.alpha = 0;
            cg.DOFade(1, 1);

            _startBtnAnim.Play("Idle");
        }

        private void VideoButtonRefresh()
        {
            // Clearing listeners first keeps repeated refreshes from adding the click handler
            // twice.
            _videoButton.onClick.RemoveAllListeners();
            // With maxVideoTime 3, a third video today leaves the button with no listener and the
            // no-ad text.
            if (DateTime.Now.Date == _lastVideoDate.Date && _lastVideoTime >= maxVideoTime)
            {
                _videoText.text = ScriptLocalization.Zen.NoAD;
            }
            else
            {
                _videoButton.onClick.AddListener(VideoButtonClicked);
                _videoText.text = ScriptLocalization.Zen.AD;
            }
        }

        private void VideoButtonClicked()
        {
            // Music stays paused only until the callback, which resumes it for any result code.
            AudioManager.PauseMusic(true);
            KPlatformNew.VideoAD(VideoButtonClickedCB);
        }

        private void VideoButtonClickedCB(int code, object obj)
        {
            AudioManager.PauseMusic(false);
            switch (code)
            {
                case 0: // 完成视频广告，更新视频广告次数，进入禅模式
                    // A watch on the same day increments the count; the first watch on a new day
                    // starts it at 1. The current ticks are saved either way.
                    if (DateTime.Now.Date == _lastVideoDate.Date)
                    {
                        _lastVideoTime++;
                    }
                    else
                    {
                        _lastVideoTime = 1;
                    }
                    PlayerPrefs.SetInt("ZenVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("ZenVideoTrick", DateTime.Now.Ticks.ToString());
                    Close();
                    GameManager.Game(GameManager.GameTypeEnum.Zen);
                    break;
                case 24680: // 今日次数已用完
                    // The count is forced to the limit for today, so the refresh disables the
                    // button.
                    _lastVideoTime = maxVideoTime;
                    _lastVideoDate = DateTime.Now;
                    PlayerPrefs.SetInt("ZenVideoTime", _lastVideoTime);
                    PlayerPrefs.SetString("ZenVideoTrick", _lastVideoDate.Ticks.ToString());
                    VideoButtonRefresh();
                    break;
                case 32: // 视频广告没加载出来
                    break;
            }

            // Logs every result code, with success true only for code 0.
            AnalyticsManager.WatchAD("Zen", code == 0);
        }

        private void WXButtonClicked()
        {
            IndicatorWidget.Instance.Open();
            KPlatformNew.PurchaseWX(Purchase_ID, BuyButtonClickedCB);
        }

        private void ZFBButtonClicked()
        {
            IndicatorWidget.Instance.Open();
            KPlatformNew.PurchaseZFB(Purchase_ID, BuyButtonClickedCB);
        }

        private void Start()
        {
            Instance = this;

            _cg = GetComponent<CanvasGroup>();

            _buyButton = buyMask.GetComponentInChildren<Button>();
            // The video button gets no listener here; VideoButtonRefresh adds or withholds it
            // according to the daily count.
            _videoButton = videoMask.GetComponentInChildren<Button>();
            _WXButton = WXMask.GetComponentInChildren<Button>();
            _ZFBButton = ZFBMask.GetComponentInChildren<Button>();

            _buyButton.onClick.AddListener(BuyButtonClicked);
            _WXButton.onClick.AddListener(WXButtonClicked);
            _ZFBButton.onClick.AddListener(ZFBButtonClicked);
            hintButton.onClick.AddListener(HintButtonClicked);

            _buyText = _buyButton.GetComponentInChildren<Text>();
            _videoText = _videoButton.GetComponentInChildren<Text>();
            _buyCG = buyMask.GetComponent<CanvasGroup>();
            _videoCG = videoMask.GetComponent<CanvasGroup>();
            _WXCG = WXMask.GetComponent<CanvasGroup>();
            _ZFBCG = ZFBMask.GetComponent<CanvasGroup>();
            _hintIcon = hintButton.GetComponent<Image>();

            _startBtnAnim = startBtn.GetComponentInChildren<Animator>();
            startBtn.onClick.AddListener(StartBtnClicked);
        }
    }
}
