/*
 * Drives a settings panel over shared state in InputManager, LocalizationManager and KQuality.
 * Start wires every toggle, the slider and the buttons to handlers that write the chosen value
 * back. Open fades the panel in and pushes the current values into the controls. Most handlers act
 * only on the checked call, so the unchecking of another option in the same group changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

namespace Weltavex
{
	public class SettingWidget : MonoBehaviour
	{
		public static SettingWidget Instance;

		public Toggle englishToggle;
		public Toggle simpleToggle;
		public Toggle traditionalToggle;
		public Toggle touchToggle;

		public Toggle secureTouchToggle;
		public Toggle gyroToggle;
		public Toggle yInverseToggle;
		public Slider sensitivitySlider;
		public Toggle performanceToggle;
		public Toggle qualityToggle;

		public Button colorSettingButton;
		public Button restoreButton;
		public Button aboutButton;
		public Button helpButton;
		public Text versionText;

		CanvasGroup _cg;

		public void Close()
		{
			_cg.DOFade(0f, 0.5f);
			_cg.blocksRaycasts = false;
			AudioManager.PlayWidget();
		}

		public void Open()
		{
			_cg.DOFade(1f, 0.5f);
			_cg.blocksRaycasts = true;
			// Setting isOn fires the registered onValueChanged listener whenever the value
			// actually changes. Open can therefore re-apply a setting and play the turn sound.
			yInverseToggle.isOn = InputManager.YInverse;
			// A language code other than these three leaves every language toggle as it was.
			switch (LocalizationManager.CurrentLanguageCode)
			{
				case "en-US":
					englishToggle.isOn = true;
					break;
				case "zh-CN":
					simpleToggle.isOn = true;
					break;
				case "zh-TW":
					traditionalToggle.isOn = true;
					break;
			}
			// Touch input selects the secure or plain touch toggle from SecureTouchFlag; any other
			// input type sets no input toggle.
			switch (InputManager.InputType)
			{
				case InputManager.inputTypeEnum.Gyro:
					gyroToggle.isOn = true;
					break;
				case InputManager.inputTypeEnum.Touch:
					if (InputManager.SecureTouchFlag)
						secureTouchToggle.isOn = true;
					else
						touchToggle.isOn = true;
					break;
			}
			InputGroupRefresh(InputManager.InputType);
			// Any quality other than High is shown as the performance option.
			if (KQuality.Quality == KQuality.QualityEnum.High)
				qualityToggle.isOn = true;
			else
				performanceToggle.isOn = true;
			sensitivitySlider.value = InputManager.Sensitivity;
			AudioManager.PlayWidget();
		}

		void AboutClicked()
		{
			GameManager.Game(GameManager.GameTypeEnum.About);
			Close();
		}

		void ColorSettingClicked()
		{
			ColorSettingWidget.Instance.Open();
		}

		void EnglishChecked(bool check)
		{
			if (check)
			{
				LocalizationManager.CurrentLanguageCode = "en-US";
				AudioManager.PlayButtonTurn(true);
			}
		}

		void GyroChecked(bool check)
		{
			if (check)
            {
                InputManager.InputType = InputManager.inputTypeEnum.Gyro;
                InputGroupRefresh(InputManager.InputType);
                AudioManager.PlayButtonTurn(true);
			}
		}

		void HelpClicked()
		{
			Close();
			GameManager.Game(GameManager.GameTypeEnum.TouchGuide);
		}

		/// <summary>
		/// The gyro toggle is hidden on devices without a gyroscope but always kept in the editor.
		/// The help button is shown only for touch input, read from InputManager rather than the
		/// argument.
		/// </summary>
		void InputGroupRefresh(InputManager.inputTypeEnum input)
		{
			if (!Application.isEditor)
				gyroToggle.gameObject.SetActive(SystemInfo.supportsGyroscope);
			helpButton.gameObject.SetActive(InputManager.InputType == InputManager.inputTypeEnum.Touch);
		}

		void PerformanceChecked(bool check)
		{
			if (check)
			{
				KQuality.Quality = KQuality.QualityEnum.Low;
				AudioManager.PlayButtonTurn(true);
			}
		}

		void QualityChecked(bool check)
		{
			if (check)
			{
				KQuality.Quality = KQuality.QualityEnum.High;
				AudioManager.PlayButtonTurn(true);
			}
		}

		void RestoreClicked()
		{
			IndicatorWidget.Instance.Open();
			KPlatformNew.RestoreProducts(RestoreClickedCB);
		}

		/// <summary>
		/// The indicator is closed whatever the result; only code 0 sets the zen unlock flag.
		/// </summary>
		void RestoreClickedCB(int code, object obj)
		{
			IndicatorWidget.Instance.Close();
			if (code == 0)
				GameManager.ZenUnlockFlag = true;
		}

		void SecureTouchChecked(bool check)
		{
			if (check)
            {
                InputManager.InputType = InputManager.inputTypeEnum.Touch;
				InputManager.SecureTouchFlag = true;
				InputGroupRefresh(InputManager.InputType);
				AudioManager.PlayButtonTurn(true);
			}
		}

		void SensitivityChanged(float value)
		{
			InputManager.Sensitivity = value;
		}

		void SimpleChecked(bool check)
		{
			if (check)
			{
				LocalizationManager.CurrentLanguageCode = "zh-CN";
				AudioManager.PlayButtonTurn(true);
			}
		}

		void TouchChecked(bool check)
		{
			if (check)
            {
                InputManager.InputType = InputManager.inputTypeEnum.Touch;
				InputManager.SecureTouchFlag = false;
				InputGroupRefresh(InputManager.InputType);
				AudioManager.PlayButtonTurn(true);
			}
		}

		void TraditionalChecked(bool check)
		{
			if (check)
			{
				LocalizationManager.CurrentLanguageCode = "zh-TW";
				AudioManager.PlayButtonTurn(true);
			}
		}

		/// <summary>
		/// Unlike the radio-style handlers, this one applies both states and passes the new state
		/// on to the turn sound.
		/// </summary>
		void YInverseChanged(bool check)
		{
			InputManager.YInverse = check;
			AudioManager.PlayButtonTurn(check);
		}

		// 生命周期函数
		void Start()
		{
			Instance = this;
			_cg = GetComponent<CanvasGroup>();

			englishToggle.onValueChanged.AddListener(EnglishChecked);
			simpleToggle.onValueChanged.AddListener(SimpleChecked);
			traditionalToggle.onValueChanged.AddListener(TraditionalChecked);

			gyroToggle.onValueChanged.AddListener(GyroChecked);
			touchToggle.onValueChanged.AddListener(TouchChecked);
			secureTouchToggle.onValueChanged.AddListener(SecureTouchChecked);
			yInverseToggle.onValueChanged.AddListener(YInverseChanged);
			sensitivitySlider.onValueChanged.AddListener(SensitivityChanged);
			performanceToggle.onValueChanged.AddListener(PerformanceChecked);
			qualityToggle.onValueChanged.AddListener(QualityChecked);

			colorSettingButton.onClick.AddListener(ColorSettingClicked);
			aboutButton.onClick.AddListener(AboutClicked);
			helpButton.onClick.AddListener(HelpClicked);
			restoreButton.onClick.AddListener(RestoreClicked);
			// The restore button starts hidden even though its listener is wired above.
			restoreButton.gameObject.SetActive(false);
			versionText.text = "v" + GameManager.Instance.version;
		}
	}
}
