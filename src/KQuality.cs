/*
 * Picks a graphics quality tier, stores it in PlayerPrefs and announces changes through a static
 * event. Awake stores the component in Instance. Start calls Init, which reads the saved tier.
 * Only when no tier is saved does QualityInit rate the device against the inspector thresholds on
 * that instance. Every tier change goes through the Quality setter, which fires QualityChangeEvent
 * and saves the value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.iOS;

namespace Weltavex {
    [ExecuteInEditMode]
    public class KQuality : MonoBehaviour {
        /// <summary>
        /// The numbers are what PlayerPrefs stores under Quality_www, so renumbering them changes
        /// how saved tiers are read. UnKnown doubles as the read default, meaning nothing was
        /// saved.
        /// </summary>
        public enum QualityEnum {
            UnKnown = -1,
            High = 0,
            Low = 1,
            Mid = 2
        }

        public static event System.Action<QualityEnum> QualityChangeEvent;

        public static List<DeviceGeneration> IOSDeviceList = new List<DeviceGeneration>();
        /// <summary>
        /// QualityInit compares these with SystemInfo.systemMemorySize and processorFrequency. High
        /// needs values strictly above the high pair, and Low needs values strictly below the low
        /// pair.
        /// </summary>
        public int androidHighMemory;
        public int androidLowMemory;
        public int androidHighFrequency;
        public int androidLowFrequency;
        /// <summary>
        /// These are compared with SystemInfo.graphicsShaderLevel inclusively: at least the high
        /// level for High, at most the low level for Low.
        /// </summary>
        public int androidHighShaderLevel = 30;
        public int androidLowShaderLevel = 20;

        public DeviceGeneration iosHighDevice;
        public DeviceGeneration iosLowDevice;

        public static KQuality Instance;

        private static QualityEnum _Quality = QualityEnum.UnKnown;

        public static QualityEnum Quality {
            get { return _Quality; }
            set {
                // Assigning the current tier does nothing, so listeners and PlayerPrefs are
                // touched only on a real change.
                if (_Quality != value) {
                    _Quality = value;
                    if (QualityChangeEvent != null) {
                        QualityChangeEvent(_Quality);
                    }

                    PlayerPrefs.SetInt("Quality_www", (int) _Quality);
                }
            }
        }

        // Use this for initialization
        void Awake() {
            Instance = this;
        }

        void OnEnable() {
            InitIOSList();
        }

        // Use this for initialization
        void Start() {
            Init();
        }

        public static void Init() {
            // This writes the backing field directly, so a loaded tier is not saved again. The
            // event is withheld while not playing, because the component also runs in edit mode.
            _Quality = (QualityEnum) PlayerPrefs.GetInt("Quality_www", (int) QualityEnum.UnKnown);
            if (_Quality == QualityEnum.UnKnown) {
                // _Quality is UnKnown here, so QualityInit's assignment through the setter always
                // counts as a change: the event fires and the tier is saved.
                QualityInit();
            } else {
                if (QualityChangeEvent != null && Application.isPlaying) {
                    QualityChangeEvent(_Quality);
                }
            }
        }

        static void InitIOSList() {
            // The list is cleared first because OnEnable can run repeatedly; without this, each
            // re-enable would append duplicates.
            IOSDeviceList.Clear();
            IOSDeviceList.Add(DeviceGeneration.iPodTouch5Gen);
            IOSDeviceList.Add(DeviceGeneration.iPhone4S);
            IOSDeviceList.Add(DeviceGeneration.iPadMini1Gen);
            IOSDeviceList.Add(DeviceGeneration.iPad3Gen);
            IOSDeviceList.Add(DeviceGeneration.iPad2Gen);
            IOSDeviceList.Add(DeviceGeneration.iPhone5C);
            IOSDeviceList.Add(DeviceGeneration.iPhone5);
            IOSDeviceList.Add(DeviceGeneration.iPad4Gen);
            IOSDeviceList.Add(DeviceGeneration.iPhone5S);
            IOSDeviceList.Add(DeviceGeneration.iPadMini3Gen);
            IOSDeviceList.Add(DeviceGeneration.iPadMini2Gen);
            IOSDeviceList.Add(DeviceGeneration.iPadAir1);
            IOSDeviceList.Add(DeviceGeneration.iPodTouchUnknown);
            IOSDeviceList.Add(DeviceGeneration.iPhone6);
            IOSDeviceList.Add(DeviceGeneration.iPhone6Plus);
            IOSDeviceList.Add(DeviceGeneration.iPadMini4Gen);
            IOSDeviceList.Add(DeviceGeneration.iPadAir2);
            IOSDeviceList.Add(DeviceGeneration.iPhone6S);
            IOSDeviceList.Add(DeviceGeneration.iPhone6SPlus);
            IOSDeviceList.Add(DeviceGeneration.iPhoneSE1Gen);
            IOSDeviceList.Add(DeviceGeneration.iPadPro10Inch1Gen);
            IOSDeviceList.Add(DeviceGeneration.iPadPro1Gen);
            IOSDeviceList.Add(DeviceGeneration.iPadUnknown);
            IOSDeviceList.Add(DeviceGeneration.iPhoneUnknown);
        }

        static void QualityInit() {
            // For High or Low, all three checks must pass, and any mix falls to Mid. For example,
            // with low thresholds of 1000 MB, 1200 MHz and level 20, a device with 2048 MB, 1000
            // MHz and level 20 fails the memory test and gets Mid.
            if (SystemInfo.systemMemorySize > Instance.androidHighMemory
                && SystemInfo.processorFrequency > Instance.androidHighFrequency
                && SystemInfo.graphicsShaderLevel >= Instance.androidHighShaderLevel) {
                Quality = QualityEnum.High;
            } else if (SystemInfo.processorFrequency < Instance.androidLowFrequency
                       && SystemInfo.systemMemorySize < Instance.androidLowMemory
                       && SystemInfo.graphicsShaderLevel <= Instance.androidLowShaderLevel) {
                Quality = QualityEnum.Low;
            } else {
                Quality = QualityEnum.Mid;
            }
        }
    }
}
