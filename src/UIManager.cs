/*
 * Coordinates the UI and tracks in CurrWidget which panel is active. Awake publishes the canvas
 * and scaler statics and subscribes to game status, quality and color events. Start wires the
 * color button and swipes, tunes the canvas scaler and shows the hint on first run. Status changes
 * switch between the main and game widgets. On the main panel, swipes change the theme unless a
 * new theme unlock is pending; that unlock is applied after a one-second timer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

namespace Weltavex
{
	public class UIManager : MonoBehaviour
	{
		public enum WidgetEnum
		{
			main,
			setting,
			postcard,
			game,
			zen,
			music,
		}
		public static WidgetEnum CurrWidget;
		public static UIManager Instance;
		public static float ScreenToUIFactor;
		public static float UIToScreenFactor;
		public static float ObjectOnUIScale;
		public static Canvas Canvas;
		public static CanvasScaler Scaler;
		/// <summary>
		/// The reference aspect divided by the current height-to-width ratio; it exceeds 1 on
		/// screens wider than the reference.
		/// </summary>
		public static float RatioRatio;

		public Material uiMaterial;
		public float uiMatVFactor = 0.6f;
		public float uiMatSFactor = 0.5f;
		public Button changeColorBtn;
		public Material blurMaterial;
		public Image[] shieldArr;
		public Color shieldColor;
		public Text voyageText;
		public Text debugText;

		public float test;
		public void PostcardShieldClicked()
		{
			CurrWidget = WidgetEnum.main;
			BookWidget.Instance.Close();
			MainWidget.Instance.Open();
			NewUnlockedThemeCheck();
			PlaneController.Instance.CheckPlaneTexture();
		}

		public void SettingsCGHide()
		{
			CurrWidget = WidgetEnum.main;
			SettingWidget.Instance.Close();
			MainWidget.Instance.Open();
		}

		public void ZenShieldClicked()
		{
			CurrWidget = WidgetEnum.main;
			ZenWidget.Instance.Close();
			MainWidget.Instance.Open();
		}

		void ColorChangeHandler(Color color, float duration)
		{
			// The voyage text takes the color at 60% of its alpha. The material tint keeps the hue
			// with value and saturation scaled, so with the defaults HSV (0.5, 0.8, 1) becomes
			// (0.5, 0.4, 0.6).
			Color textColor = color;
			textColor.a *= .6f;
			voyageText.DOColor(textColor, duration);
			Vector3 hsv = KUtils.RGBToHSV(color);
			hsv.z *= uiMatVFactor;
			hsv.y *= uiMatSFactor;
			color = Color.HSVToRGB(hsv.x, hsv.y, hsv.z);
			uiMaterial.DOColor(color, "_TintColor", duration);
		}

		void GameStatusChangeHandler(GameManager.GameStatusEnum status)
		{
			switch (status)
			{
				case GameManager.GameStatusEnum.Idle:
					MainWidget.Instance.Open();
					CurrWidget = WidgetEnum.main;
					NewUnlockedThemeCheck();
					PlaneController.Instance.CheckPlaneTexture();
					break;
				case GameManager.GameStatusEnum.Ending:
					GameWidget.Instance.Close();
					break;
				case GameManager.GameStatusEnum.Gaming:
					MainWidget.Instance.Close();
					GameWidget.Instance.Open();
					CurrWidget = WidgetEnum.game;
					break;
			}
		}

		void NewUnlockedThemeCB(WSimpleBundle bundle)
		{
			RenderManager.ChangeTheme(PiecesManager.LastUnlockedTheme);
			PiecesManager.NewThemeUnlockFlag = false;
		}

		void NewUnlockedThemeCheck()
		{
			// The theme change waits one second. NewThemeUnlockFlag stays set until the callback
			// clears it, and swipes are ignored meanwhile.
			if (PiecesManager.NewThemeUnlockFlag)
				WTimerManager.AddTimer(1f,
					NewUnlockedThemeCB,
					this);
		}

		void QualityChangeHandler(KQuality.QualityEnum quality)
		{
			// High quality gives every shield the blur material in black; any other quality
			// removes the material and uses shieldColor.
			if (quality == KQuality.QualityEnum.High)
			{
				for (int ix = 0, max1 = shieldArr.Length; ix < max1; ++ix)
				{
					shieldArr[ix].material = blurMaterial;
					shieldArr[ix].color = Color.black;
				}
			}
			else
			{
				for (int ix = 0, max1 = shieldArr.Length; ix < max1; ++ix)
				{
                    shieldArr[ix].material = null;
					shieldArr[ix].color = shieldColor;
				}
			}
		}

		void ScalerAdjust()
		{
			// Mathf.Lerp clamps its factor to 0..1. Example: 1920x1080 gives 0.5625 and a factor
			// near 0.008, so the match is about 0.504. 2436x1125 gives 0.462, so the match is 1
			// (height). 2048x1536 gives 0.75, so the match is 0 (width).
			float aspectRatio = (float)Screen.height / Screen.width;
			RatioRatio = 0.5633802816901408f / aspectRatio;

			if (aspectRatio < 0.563f)
            {
				// 小于10:18，不用考虑高度不够用的问题，宽度是关键
				// 现在11:16看着像是样本，还是适当向高度压
				float factor = (0.563f - aspectRatio) / 0.063f;
                Scaler.matchWidthOrHeight = Mathf.Lerp(.5f, 1f, factor);
			}
			else
            {
				// 大于10:18，这边宽度没问题，速度是关键
				// 如19:9是样板，ipad等宽屏轻微调整高度
				// 如iphone4s等高屏适当调整高度，防止过长
				float factor = (aspectRatio - 0.563f) / 0.187f;
				Scaler.matchWidthOrHeight = Mathf.Lerp(.5f, 0f, factor);
			}
            UIToScreenFactor = Canvas.scaleFactor;
			ScreenToUIFactor = 1f / Canvas.scaleFactor;

			// 这个值用于微调一部分“角落”中的元素尺寸
			ObjectOnUIScale = Mathf.Log(10f * Screen.width / Screen.height, 10f) - Mathf.Abs(aspectRatio - 0.563f);
		}

		void SwipeCallback(WSwipeData data)
		{
			if (CurrWidget == WidgetEnum.main)
			{
				if (PiecesManager.NewThemeUnlockFlag)
					return;
				// A left swipe moves to the next theme and a right swipe to the previous one; only
				// the main panel reacts.
				if (data.direction4 == WInputController.Direction4Enum.LEFT)
				{
					RenderManager.NextTheme();
				}
				else if (data.direction4 == WInputController.Direction4Enum.RIGHT)
				{
					RenderManager.PrevTheme();
				}
			}
		}

		void Awake()
		{
			Instance = this;
			GameManager.GameStatusChange += GameStatusChangeHandler;
			KQuality.QualityChangeEvent += QualityChangeHandler;
			RenderManager.ColorChange += ColorChangeHandler;
			Canvas = GetComponent<Canvas>();
			Scaler = GetComponent<CanvasScaler>();
		}

		// 生命周期函数
		void Start()
		{
			changeColorBtn.onClick.AddListener(RenderManager.RechangeColor);
			if (GameManager.Instance.changeColor)
			{
				changeColorBtn.gameObject.SetActive(true);
				// A nearly transparent color keeps the active button effectively invisible.
				changeColorBtn.GetComponent<Image>().color = new Color(0f, 0f, 0f, .01f);
			}
			WSwipeRecognizer<WSwipeData>.Register(SwipeCallback);
			ScalerAdjust();
			// The hint opens when the HintShowFlag preference is missing or 0.
			if (PlayerPrefs.GetInt("HintShowFlag", 0) == 0)
				HintWidget.Instance.Open();
		}

		void Update()
		{
			// A run shows its own distance, otherwise the total; both appear with one decimal and
			// a "KM" suffix.
			if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming ||
			    GameManager.CurrStatus == GameManager.GameStatusEnum.Ending)
				voyageText.text = GameManager.SingleVoyage.ToString("F1") + "KM";
			else
				voyageText.text = GameManager.Voyage.ToString("F1") + "KM";
			// In the editor the scaler is recomputed every frame, so resizing the game view takes
			// effect at once.
			if (Application.isEditor)
				ScalerAdjust();
		}
	}
}
