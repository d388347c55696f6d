/*
 * Runs the main menu. Open fades it in and refreshes the postcard-book button, the Zen button and
 * a one-time guide. Start wires the buttons, and the navigation buttons work only while
 * GameManager is Idle. Each one sets UIManager.CurrWidget, opens its target widget and closes this
 * one. A theme change refreshes the book and retires the guide for good through PlayerPrefs. The
 * Zen button can flash twice once, and then remembers in PlayerPrefs that it has flashed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    public class MainWidget : MonoBehaviour
    {
        #region 公开属性和事件


        public static MainWidget Instance;


        public GameObject bookIconBg;
        public ParticleSystem bookParticle;
        public Button settingsBtn;
        public Text pieceCountText;
        public Button startBtn;
        public GameObject zenIconBg;
        public Transform bookModel;
        public Camera uiCamera;
        public GameObject googleIconBg;
        public GameObject guideBtn;
        public RectTransform zenBtnForShow;
        public Button MusicBtn;
        public static bool UnlockShowFlag;

        public float iconBgAlpha = 0.25f;

        #endregion 公开属性和事件

        #region 私有属性和事件

        private Image _bookIconImage;
        private CanvasGroup _cg;
        private Animator _startBtnAnim;
        private bool _guideFlag;
        /// <summary>
        /// _zenBtnFlashFlag marks that the first of two flashes has run, and _zenBtnFlashData,
        /// loaded in Start, marks that both have, which blocks any further flashing.
        /// </summary>
        private bool _zenBtnFlashFlag;
        private bool _zenBtnFlashData;
        private Animator _guideAnimator;

        #endregion 私有属性和事件

        #region Methods 公开方法和Unity方法

        public void Close()
        {
            _cg.DOFade(0f, 0.5f);
            _cg.blocksRaycasts = false;

            bookParticle.Stop();
            bookParticle.Clear();
        }

        public void Open()
        {
            _cg.DOFade(1f, 0.5f);
            _cg.blocksRaycasts = true;

            _startBtnAnim.Play("Idle");

            //书
            PostcardBtnRefresh();
            //ZEN模式按钮
            ZenBtnRefresh();

            // The guide appears only after a theme beyond Null has been unlocked and before
            // MainGuideFlag has been saved by ThemeChangeHandler.
            _guideFlag = PiecesManager.LastUnlockedTheme > GameManager.ThemeEnum.Null &&
                         PlayerPrefs.GetInt("MainGuideFlag", 0) == 0;
            if (_guideFlag)
            {
                guideBtn.SetActive(true);
                _guideAnimator.Play("Guide");
            }
        }

        public void PostcardBtnRefresh()
        {
            // The book button shows only when a piece exists, and its particles play only while
            // HaveUnreadPiece returns something not null or empty.
            bookIconBg.SetActive(PiecesManager.HavePiece());

            bookParticle.transform.localScale = 0.8f * UIManager.ObjectOnUIScale * Vector3.one;

            if (!PiecesManager.HaveUnreadPiece().IsNullOrEmpty())
            {
                bookParticle.Play();
            }
            else
            {
                bookParticle.Stop();
            }

            // Draws the unlocked count larger using a rich-text size tag; for example, 3 of 20
            // gives "<size=40>3</size>/20".
            pieceCountText.text = "<size=40>" + PiecesManager.UnlockedPieceCount + "</size>/" +
                                  PiecesManager.PieceCount;

            // Projects the icon's world position to the screen and back onto the icon's rect plane
            // with the main camera, so the 3D book model sits over the icon at a scale matched to
            // the UI.
            var screenPos = Camera.main.WorldToScreenPoint(_bookIconImage.transform.position);
            var targetPos = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(_bookIconImage.rectTransform,
                screenPos, Camera.main, out targetPos);
            bookModel.position = targetPos;
            bookModel.localScale = 0.8f * UIManager.ObjectOnUIScale * Vector3.one;
        }

        public void ZenBtnRefresh()
        {
            zenIconBg.SetActive(true);

            // The flash starts one second later, only when UnlockShowFlag is set and the two
            // flashes have not yet run.
            if (UnlockShowFlag && !_zenBtnFlashData)
            {
                zenBtnForShow.gameObject.SetActive(true);
                WTimerManager.AddTimer(1f, ZenBtnFlash, this);
            }
        }

        #endregion Methods 公开方法和Unity方法

        #region UnityMethods 公开方法和Unity方法

        private void GoogleBtnClicked()
        {
            // With no login yet, this starts one with a null argument; otherwise it shows
            // achievements.
            if (KPlatformNew.LoginFlag)
            {
                KPlatformNew.ShowAchievements();
            }
            else
            {
                KPlatformNew.Login(null);
            }
        }

        private void MusicBtnClicked()
        {
            // CurrWidget is set before the target opens; this same pattern repeats in the
            // postcard, settings and Zen handlers.
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.music;
                MusicWidget.Instance.Open();

                Close();
            }
        }

        private void PostcardBtnClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.postcard;
                BookWidget.Instance.Open();

                Close();
            }
        }

        private void QuestionnaireClicked()
        {
            Application.OpenURL("http://www.sojump.com/jq/11606821.aspx");
        }

        private void SettingsClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.setting;
                SettingWidget.Instance.Open();

                Close();
            }
        }

        private void StartClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                //开始游戏
                _startBtnAnim.Play("Click");
                GameManager.Game(GameManager.GameTypeEnum.Normal);
            }
        }

        /// <summary>
        /// The first theme change after the guide shows hides it and saves MainGuideFlag, so Open
        /// never shows it again.
        /// </summary>
        private void ThemeChangeHandler(GameManager.ThemeEnum theme)
        {
            PostcardBtnRefresh();

            if (_guideFlag)
            {
                guideBtn.SetActive(false);
                _guideFlag = false;

                PlayerPrefs.SetInt("MainGuideFlag", 1);
            }
        }

        /// <summary>
        /// Each flash resets the image to full alpha and scale 1, then grows it to 1.7 while it
        /// fades over 2 s. The first run sets _zenBtnFlashFlag and schedules a second flash 1 s
        /// after the fade. The second run hides the image and saves ZenBtnFlashData, so the flashes
        /// run at 1–3 s and 4–6 s.
        /// </summary>
        private void ZenBtnFlash(WSimpleBundle sb)
        {
            var image = zenBtnForShow.GetComponent<Image>();
            var color = image.color;
            image.color = new Color(color.r, color.g, color.b, 1f);
            zenBtnForShow.localScale = Vector3.one;

            zenBtnForShow.DOScale(1.7f, 2f);

            var fadeTweener = image.DOFade(0f, 2f);

            if (!_zenBtnFlashFlag)
            {
                _zenBtnFlashFlag = true;
                fadeTweener.OnComplete(() => { WTimerManager.AddTimer(1f, ZenBtnFlash, this); });
            }
            else
            {
                fadeTweener.OnComplete(() =>
                {
                    zenBtnForShow.gameObject.SetActive(false);

                    _zenBtnFlashData = true;
                    PlayerPrefs.SetInt("ZenBtnFlashData", 1);
                });
            }
        }

        private void ZenClicked()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Idle)
            {
                UIManager.CurrWidget = UIManager.WidgetEnum.zen;
                ZenWidget.Instance.Open();

                Close();
            }
        }

        /// <summary>
        /// Instance is set in Awake so that other scripts can reach it in their own Start.
        /// </summary>
        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            _startBtnAnim = startBtn.GetComponentInChildren<Animator>();
            _cg = GetComponent<CanvasGroup>();

            RenderManager.ThemeChange += ThemeChangeHandler;

            bookIconBg.GetComponentInChildren<Button>().onClick.AddListener(PostcardBtnClicked);
            settingsBtn.onClick.AddListener(SettingsClicked);
            startBtn.onClick.AddListener(StartClicked);

            _bookIconImage = bookIconBg.transform.GetChild(0).GetComponent<Image>();

            zenIconBg.GetComponentInChildren<Button>().onClick.AddListener(ZenClicked);

            googleIconBg.GetComponentInChildren<Button>().onClick.AddListener(GoogleBtnClicked);

            MusicBtn.onClick.AddListener(MusicBtnClicked);

            _guideAnimator = guideBtn.GetComponent<Animator>();


            //ZEN模式闪光次数记录数据
            _zenBtnFlashData = PlayerPrefs.GetInt("ZenBtnFlashData", 0) == 1;

            //临时修改布局（Google图标）
            googleIconBg.SetActive(true);
            // Sets fixed anchored positions for the Zen, settings and music buttons beside the
            // googleIconBg button that was just turned on.
            zenIconBg.GetComponent<RectTransform>().anchoredPosition = new Vector2(-297, -60);
            settingsBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-132, -64);
            MusicBtn.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-206, -64);
        }

        #endregion UnityMethods 公开方法和Unity方法
    }
}
