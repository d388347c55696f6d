/*
 * Turns player input into one shared steering vector, the static InputData. Off mobile it comes
 * from keyboard axes; on mobile it comes from a touch stick, a two-finger drag or the gyroscope,
 * depending on the stored input type. Awake loads preferences from PlayerPrefs and computes the
 * screen-based touch zones, Start hooks the game-status, drag and stick events, and Update polls
 * axes or the gyro each frame. The gyro reference pose and the sensitivity factor are both set
 * only when play starts, and Update also handles a double press of Escape to quit.
 */
using UnityEngine;

namespace Weltavex
{
    public class InputManager : MonoBehaviour
    {
        public enum inputTypeEnum
        {
            Stick,
            Touch,
            Gyro
        }

        #region parameters

        private Transform _inputChild;
        private Transform _inputParent;

        private float _y0;
        private float _y1;

        private static inputTypeEnum _InputType;
        public static Vector2 InputData;

        private static bool _PadFlag = false;

        // Pad Y Define
        private static float _PadYHalf;
        private static float _PadYHalfFactor;
        private static float _PadYMiddle;

        /// <summary>
        /// padYBottomIgnore and padYHalfRange are lengths in centimetres, converted to pixels in
        /// Init through Screen.dpi / 2.54.
        /// </summary>
        public float padYBottomIgnore = 1f;
        public float padYHalfRange = 2.5f;
        public float targetFactor = 0.1f;

        // Phone Y Define
        private static float _PhoneYHalf;
        private static float _PhoneYHalfFactor;
        private static float _PhoneYMiddle;

        public float phoneYHalfRange = 0.7f;

        private static bool _YInverse = false;

        /// <summary>
        /// Fraction of the screen width that the two fingers must be apart horizontally before a
        /// drag counts.
        /// </summary>
        public float xMinDistance = 0.5f;

        private static float _TempY0;
        private static float _TempY1;
        private static float _TempX;
        private static float _TempY;

        private static float _EscapeTS = 0;

        public float sensitivityMinRange = 0.7f;
        public float sensitivityMaxRange = 1.5f;
        /// <summary>
        /// _Sensitivity is a 0..1 position between sensitivityMinRange and sensitivityMaxRange, and
        /// _SensitivityFactor is the multiplier that position gives.
        /// </summary>
        private static float _Sensitivity = 1f;
        private static float _SensitivityFactor = 1f;

        private static bool _SecureTouchFlag = false;

        private Vector2 _tempPos0;
        private Vector2 _tempPos1;
        #endregion

        #region interfaces
        /// <summary>
        /// Two-finger drag callback, active only in Touch mode while the touch guide is hidden.
        /// Ending the drag zeroes InputData.
        /// </summary>
        private void DragTwoCB(WDragData data)
        {
            if (_InputType == inputTypeEnum.Touch && GameManager.ShowTouchGuide == false && data != null) {
                if (data.inputEnd) {
                    InputData = Vector2.zero;
                    return;
                }
                if (data.inputDataDic != null && data.inputDataDic[0] != null && data.inputDataDic[1] != null) {
                    _tempPos0.x = data.inputDataDic[0].pos.x;
                    _tempPos1.x = data.inputDataDic[1].pos.x;

                    if (_SecureTouchFlag) {
                        // With secure touch, y is measured from YMiddle, not from where each finger
                        // started.
                        _tempPos0.y = data.inputDataDic[0].pos.y - YMiddle;
                        _tempPos1.y = data.inputDataDic[1].pos.y - YMiddle;
                    }
                    else {
                        // Without secure touch, each finger's y is its travel since it touched
                        // down.
                        _tempPos0.y = data.inputDataDic[0].pos.y - data.inputDataDic[0].startPos.y;
                        _tempPos1.y = data.inputDataDic[1].pos.y - data.inputDataDic[1].startPos.y;
                    }

                    // With xMinDistance 0.5 on a 1080-pixel-wide screen, the fingers must be more
                    // than 540 px apart. Closer drags leave InputData at its previous value.
                    if (Mathf.Abs(_tempPos0.x - _tempPos1.x) > Screen.width * xMinDistance) {
                        InputData = TouchInputCalNoMid(_tempPos0, _tempPos1);
                    }
                }
            }
        }

        /// <summary>
        /// Reused buffer for the gyro angles in Update.
        /// </summary>
        private Vector3 _tempV3;

        private void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch(status) {
                case GameManager.GameStatusEnum.Gaming :
                    // Captures the device attitude at the start of play as the parent pose. Update
                    // then reads the child's local rotation, which is the tilt relative to this
                    // pose.
                    if (_InputType == inputTypeEnum.Gyro)
                        _inputParent.rotation = Input.gyro.attitude;
                    InputData = Vector2.zero;
                    // With the default _Sensitivity of 0.375 and a range of 0.7 to 1.5, the factor
                    // is 0.7 + 0.375 × 0.8 = 1.0.
                    _SensitivityFactor = Mathf.Lerp(sensitivityMinRange, sensitivityMaxRange, _Sensitivity);
                    break;
            }
        }

        #endregion

        #region MonoBehaviour functions

        private void Init()
        {
            _PhoneYHalf = Screen.height * phoneYHalfRange;
            // Converts centimetres to pixels: at 254 dpi, 2.5 cm is 250 px.
            _PadYHalf = padYHalfRange * Screen.dpi / 2.54f;
            // The pad layout is used only when dpi is known and the physical half-range is smaller
            // than 70% of the screen height, for example 250 px against 756 px on a
            // 1080-pixel-high screen.
            _PadFlag = Screen.dpi != 0 && _PadYHalf < _PhoneYHalf;
            _PhoneYHalfFactor = 1f / _PhoneYHalf;
            _PadYHalfFactor = 1f / _PadYHalf;

            _PhoneYMiddle = Screen.height * 0.4f;
            // Places the pad middle 3.5 cm up, so YBottom sits padYBottomIgnore (1 cm) above the
            // screen edge.
            _PadYMiddle = Screen.dpi * (padYBottomIgnore + padYHalfRange) / 2.54f;

            if (Application.isEditor) {
                _PadFlag = false;
            }
        }

        private void StickActionHandler(WTouchStick.posTypeEnum posType, Vector2 pos)
        {
            switch (_InputType) {
                case inputTypeEnum.Stick:
                    if (_YInverse)
                        pos.y = -pos.y;
                    // Zero input snaps at once so releasing the stick stops immediately. Other
                    // values move 15% toward the stick on each event, which smooths them.
                    if (pos == Vector2.zero) {
                        InputData = pos;
                    }
                    else {
                        InputData = Vector2.Lerp(InputData, pos, 0.15f);
                    }
                    break;
            }
        }
        private void Awake()
        {
            Input.gyro.enabled = true;
            // Requests about 30 gyro updates a second.
            Input.gyro.updateInterval = 0.033f;
            _InputType = (inputTypeEnum)PlayerPrefs.GetInt("InputType", (int)inputTypeEnum.Touch);
            _SecureTouchFlag = PlayerPrefs.GetInt("SecureTouchFlag", 1) == 1;
            _YInverse = PlayerPrefs.GetInt("YInverse", 0) == 1;
            // The default is the fraction of the range that gives a factor of exactly 1.
            _Sensitivity = PlayerPrefs.GetFloat("Sensitivity", (1f - sensitivityMinRange) / (sensitivityMaxRange - sensitivityMinRange));

            // Init must run before any Y property or touch conversion is read.
            Init();
        }

        private void Start()
        {
            GameManager.GameStatusChange += GameStatusChangeHandler;
            _inputParent = new GameObject().transform;
            _inputChild = new GameObject().transform;
            // The parent/child pair lets the gyro be read relative to the reference pose.
            _inputChild.parent = _inputParent;

            WDragRecognizer<WDragData>.Register(DragTwoCB, 2, false);
            WTouchStick.StickAction += StickActionHandler;
        }

        private void Update()
        {
            // Off mobile, keyboard or gamepad axes drive InputData whatever input type is stored.
            if (!Application.isMobilePlatform) {
                if (_YInverse) {
                    InputData.y = -Input.GetAxis("Vertical");
                }
                else {
                    InputData.y = Input.GetAxis("Vertical");
                }
                InputData.x = Input.GetAxis("Horizontal");
                InputData *= _SensitivityFactor;
            }
            else if (_InputType == inputTypeEnum.Gyro) {
                _inputChild.rotation = Input.gyro.attitude;
                _tempV3 = _inputChild.localEulerAngles;
                // Euler angles arrive in 0..360. Wrapping turns 350° into -10°, which times 0.03
                // gives -0.3 at factor 1, so tilts past about 33° reach ±1 after clamping.
                if (_tempV3.x > 180)
                    _tempV3.x -= 360;
                if (_tempV3.z > 180)
                    _tempV3.z -= 360;
                _tempV3 *= 0.03f * _SensitivityFactor;
                _tempV3.x = Mathf.Clamp(_tempV3.x, -1f, 1f);
                _tempV3.z = Mathf.Clamp(_tempV3.z, -1f, 1f);
                // Roll (z) drives the horizontal input and pitch (x) the vertical one.
                if (_YInverse)
                    InputData = new Vector2(-_tempV3.z, -_tempV3.x);
                else
                    InputData = new Vector2(-_tempV3.z, _tempV3.x);
            }

            if (IndicatorWidget.ShowFlag == false && Input.GetKeyDown(KeyCode.Escape)) {
                // A second Escape within 1.5 s of the first quits. Otherwise a hint is shown and
                // the press time is recorded.
                if (Time.realtimeSinceStartup - _EscapeTS < 1.5f)
                    Application.Quit();
                else {
                    KPlatformNew.Toast(I2.Loc.ScriptLocalization.EscapeHint);
                    _EscapeTS = Time.realtimeSinceStartup;
                }
            }
        }
        #endregion

        #region properties

        public static inputTypeEnum InputType
        {
            get { return _InputType; }
            // The setters write PlayerPrefs only when the value changes, using the same keys that
            // Awake reads.
            set {
                if (value == _InputType)
                    return;
                _InputType = value;
                PlayerPrefs.SetInt("InputType", (int)_InputType);
            }
        }

        public static bool SecureTouchFlag
        {
            get { return _SecureTouchFlag; }
            set {
                if (value == _SecureTouchFlag)
                    return;
                _SecureTouchFlag = value;
                PlayerPrefs.SetInt("SecureTouchFlag", value ? 1 : 0);
            }
        }

        public static bool PadFlag
        {
            get { return _PadFlag; }
        }

        public static float Sensitivity {
            get { return _Sensitivity; }
            // A new sensitivity reaches _SensitivityFactor only at the next switch to Gaming.
            set {
                if (value == _Sensitivity)
                    return;
                _Sensitivity = value;
                PlayerPrefs.SetFloat("Sensitivity", _Sensitivity);
            } 
        }

        /// <summary>
        /// Half-height in pixels of the vertical touch zone. YBottom and YTop are YMiddle minus and
        /// plus this value.
        /// </summary>
        public static float YHalf {
            get { return _PadFlag ? _PadYHalf : _PhoneYHalf; }
        }

        public static bool YInverse {
            get { return _YInverse; }
            set {
                if (value == _YInverse)
                    return;
                _YInverse = value;
                PlayerPrefs.SetInt("YInverse", _YInverse ? 1 : 0);
            }
        }

        public static float YMiddle {
            get { return _PadFlag ? _PadYMiddle : _PhoneYMiddle; }
        }

        public static float YBottom {
            get { return _PadFlag ? _PadYMiddle - _PadYHalf : _PhoneYMiddle - _PhoneYHalf; }
        }

        public static float YTop {
            get { return  _PadFlag ? _PadYMiddle + _PadYHalf : _PhoneYMiddle + _PhoneYHalf; }
        }

        /// <summary>
        /// Maps two absolute finger positions to a vector. Each y is normalised about YMiddle by
        /// YHalf and passed through KUtils.ClampAbs1; their average becomes the vertical input and
        /// their difference the horizontal one. On a 1080-pixel phone, y values of 810 and 432
        /// normalise to 0.5 and 0, giving an average of 0.25 and a difference of 0.5.
        /// </summary>
        public static Vector2 TouchInputCal(Vector2 pos0, Vector2 pos1)
        {
            if (_PadFlag) {
                _TempY0 = (pos0.y - _PadYMiddle) * _PadYHalfFactor;
                _TempY1 = (pos1.y - _PadYMiddle) * _PadYHalfFactor;
            }
            else {
                _TempY0 = (pos0.y - _PhoneYMiddle) * _PhoneYHalfFactor;
                _TempY1 = (pos1.y - _PhoneYMiddle) * _PhoneYHalfFactor;
            }

            _TempY0 = KUtils.ClampAbs1(_TempY0);
            _TempY1 = KUtils.ClampAbs1(_TempY1);

            _TempY = (_TempY0 + _TempY1) * 0.5f;
            if (_YInverse)
                _TempY = -_TempY;

            _TempX = _TempY0 - _TempY1;
            _TempX = KUtils.ClampAbs1(_TempX);
            // Flips x when finger 0 is to the right of finger 1.
            if (pos0.x > pos1.x)
                _TempX *= -1;

            return new Vector2(_TempX, _TempY);
        }

        /// <summary>
        /// Same as TouchInputCal, except that it takes y offsets that are already relative and also
        /// scales them by the sensitivity factor.
        /// </summary>
        public static Vector2 TouchInputCalNoMid(Vector2 pos0, Vector2 pos1)
        {
            if (_PadFlag) {
                _TempY0 = pos0.y * _PadYHalfFactor * _SensitivityFactor;
                _TempY1 = pos1.y * _PadYHalfFactor * _SensitivityFactor;
            }
            else {
                _TempY0 = pos0.y * _PhoneYHalfFactor * _SensitivityFactor;
                _TempY1 = pos1.y * _PhoneYHalfFactor * _SensitivityFactor;
            }

            _TempY0 = KUtils.ClampAbs1(_TempY0);
            _TempY1 = KUtils.ClampAbs1(_TempY1);

            _TempY = (_TempY0 + _TempY1) * 0.5f;
            if (_YInverse)
                _TempY = -_TempY;

            _TempX = _TempY0 - _TempY1;
            _TempX = KUtils.ClampAbs1(_TempX);
            if (pos0.x > pos1.x)
                _TempX *= -1;

            return new Vector2(_TempX, _TempY);
        }

        #endregion
    }
}
