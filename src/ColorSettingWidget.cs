/*
 * Settings panel that controls which of eight colours are enabled, as bits of
 * RenderManager.ColorEnable, and the saturation and value ranges in RenderManager. Start first
 * loads the current settings into the controls through Refresh and only then adds the listeners,
 * so loading fires no handlers. Each colour toggle passes its bit index to ColorChecked, and the
 * two min/max sliders write their bounds through KUtils.CalValueByLimit, which maps between the
 * slider's 0–1 range and RenderManager's limits; Refresh maps the other way.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using System;

using Random = System.Random;

namespace Weltavex
{
    public class ColorSettingWidget : MonoBehaviour
    {
        public static ColorSettingWidget Instance;

        public Toggle blueToggle;

        public Toggle cyanToggle;

        public Toggle greenToggle;

        public Toggle orangeToggle;

        public Toggle purpleToggle;

        public Toggle redToggle;

        public MinMaxSlider saturationSlider;

        public MinMaxSlider valueSlider;

        public Toggle whiteToggle;

        public Toggle yellowToggle;

        private CanvasGroup _cg;

        public void Close()
        {
            _cg.DOFade(0, 0.5f);
            _cg.blocksRaycasts = false;
            AudioManager.PlayWidget();
        }

        public void Open()
        {
            _cg.DOFade(1, 0.5f);
            _cg.blocksRaycasts = true;
            AudioManager.PlayWidget();
        }

        private void ColorChecked(bool check, int index, Toggle toggle)
        {
            // Refuses to switch off the last enabled colour. Setting isOn back fires
            // onValueChanged again with check true, which goes through the else branch and leaves
            // the bit set.
            if (RenderManager.CurrColorArr.Count == 1 && !check)
            {
                toggle.isOn = !toggle.isOn;
            }
            else
            {
                if (check)
                {
                    // Bit index n is 2 to the power n: blue, index 5, is bit 32, which matches the
                    // masks in Refresh.
                    RenderManager.ColorEnable |= (int)Math.Pow(2, index);
                }
                else
                {
                    RenderManager.ColorEnable &= ~(int)Math.Pow(2, index);
                }
                ToggleRefresh(toggle);
            }
        }

        private void RedChecked(bool check)
        {
            ColorChecked(check, 0, redToggle);
        }

        private void OrangeChecked(bool check)
        {
            ColorChecked(check, 1, orangeToggle);
        }

        private void YellowChecked(bool check)
        {
            ColorChecked(check, 2, yellowToggle);
        }

        private void GreenChecked(bool check)
        {
            ColorChecked(check, 3, greenToggle);
        }

        private void CyanChecked(bool check)
        {
            ColorChecked(check, 4, cyanToggle);
        }

        private void BlueChecked(bool check)
        {
            ColorChecked(check, 5, blueToggle);
        }

        private void PurpleChecked(bool check)
        {
            ColorChecked(check, 6, purpleToggle);
        }

        private void WhiteChecked(bool check)
        {
            ColorChecked(check, 7, whiteToggle);
        }

        private void SaturationMinChanged(float value)
        {
            // The slider's 0–1 position becomes a value between Saturation_Low and Saturation_High
            // before it is stored.
            value = KUtils.CalValueByLimit(value, 0, 1, RenderManager.Saturation_Low, RenderManager.Saturation_High, true);
            RenderManager.SaturationLow = value;
        }

        private void SaturationMaxChanged(float value)
        {
            value = KUtils.CalValueByLimit(value, 0, 1, RenderManager.Saturation_Low, RenderManager.Saturation_High, true);
            RenderManager.SaturationHigh = value;
        }

        private void ToggleRefresh(Toggle toggle)
        {
            CanvasGroup cg = toggle.GetComponent<CanvasGroup>();
            // Kills any running fade so fast toggling ends at the alpha of the latest state.
            cg.DOKill();
            if (toggle.isOn)
            {
                // Enabled colours show at full opacity and disabled ones at 0.6.
                cg.DOFade(1, 0.2f);
            }
            else
            {
                cg.DOFade(0.6f, 0.2f);
            }
        }

        private void ValueMinChanged(float value)
        {
            value = KUtils.CalValueByLimit(value, 0, 1, RenderManager.Value_Low, RenderManager.Value_High, true);
            RenderManager.ValueLow = value;
        }

        private void ValueMaxChanged(float value)
        {
            value = KUtils.CalValueByLimit(value, 0, 1, RenderManager.Value_Low, RenderManager.Value_High, true);
            RenderManager.ValueHigh = value;
        }

        private void Refresh()
        {
            // Each toggle takes its state from the matching bit, from 1 for red up to 128 for
            // white.
            redToggle.isOn = (RenderManager.ColorEnable & 1) == 1;
            ToggleRefresh(redToggle);
            orangeToggle.isOn = (RenderManager.ColorEnable & 2) == 2;
            ToggleRefresh(orangeToggle);
            yellowToggle.isOn = (RenderManager.ColorEnable & 4) == 4;
            ToggleRefresh(yellowToggle);
            greenToggle.isOn = (RenderManager.ColorEnable & 8) == 8;
            ToggleRefresh(greenToggle);
            cyanToggle.isOn = (RenderManager.ColorEnable & 16) == 16;
            ToggleRefresh(cyanToggle);
            blueToggle.isOn = (RenderManager.ColorEnable & 32) == 32;
            ToggleRefresh(blueToggle);
            purpleToggle.isOn = (RenderManager.ColorEnable & 64) == 64;
            ToggleRefresh(purpleToggle);
            whiteToggle.isOn = (RenderManager.ColorEnable & 128) == 128;
            ToggleRefresh(whiteToggle);

            // The stored bounds are mapped back from RenderManager's limits into the sliders' 0–1
            // range.
            float minSat = KUtils.CalValueByLimit(RenderManager.SaturationLow, RenderManager.Saturation_Low, RenderManager.Saturation_High, 0, 1, true);
            float maxSat = KUtils.CalValueByLimit(RenderManager.SaturationHigh, RenderManager.Saturation_Low, RenderManager.Saturation_High, 0, 1, true);
            saturationSlider.SetValue(minSat, maxSat);

            float minVal = KUtils.CalValueByLimit(RenderManager.ValueLow, RenderManager.Value_Low, RenderManager.Value_High, 0, 1, true);
            float maxVal = KUtils.CalValueByLimit(RenderManager.ValueHigh, RenderManager.Value_Low, RenderManager.Value_High, 0, 1, true);
            valueSlider.SetValue(minVal, maxVal);
        }

        #region Unity函数
        private void Start()
        {
            Instance = this;
            _cg = this.GetComponent<CanvasGroup>();

            // The panel's first child must carry the Button that closes it.
            transform.GetChild(0).GetComponent<Button>().onClick.AddListener(Close);
            // Runs before the listeners are added, so setting isOn here does not write back into
            // RenderManager.
            Refresh();
            redToggle.onValueChanged.AddListener(RedChecked);
            orangeToggle.onValueChanged.AddListener(OrangeChecked);
            yellowToggle.onValueChanged.AddListener(YellowChecked);
            greenToggle.onValueChanged.AddListener(GreenChecked);
            cyanToggle.onValueChanged.AddListener(CyanChecked);
            blueToggle.onValueChanged.AddListener(BlueChecked);
            purpleToggle.onValueChanged.AddListener(PurpleChecked);
            whiteToggle.onValueChanged.AddListener(WhiteChecked);

            saturationSlider.minChanged += SaturationMinChanged;
            saturationSlider.maxChanged += SaturationMaxChanged;

            valueSlider.minChanged += ValueMinChanged;
            valueSlider.maxChanged += ValueMaxChanged;
        }
        #endregion
    }
}
