/*
 * Runs a two-handle range slider with normalized values from 0 to 1, where max is kept at least
 * minDiff above min. Each handle's valueChanged event sends a pointer position. That position
 * becomes a new value, pushes the other handle out of the way if needed, fires the callbacks and
 * ends in SetValue. SetValue places the handles and stretches the fill between them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Weltavex
{
    public class MinMaxSlider : MonoBehaviour
    {
        #region public method

        public void SetValue(float minValue, float maxValue)
        {
            _min = minValue;
            _max = maxValue;

            // Maps a value to a local x around the centre: with a width of 400, min 0.25 goes to
            // -100 and max 0.75 goes to 100.
            _minX = (_min - 0.5f) * _sliderWidth;
            _minTrans.localPosition = new Vector2(_minX, _minTrans.localPosition.y);

            _maxX = (_max - 0.5f) * _sliderWidth;
            _maxTrans.localPosition = new Vector2(_maxX, _maxTrans.localPosition.y);

            if (fillTrans != null)
            {
                // The fill is centred between the two values and sized to their gap, scaled by the
                // fill's own starting width. With 0.25 and 0.75 it sits at 0 and is half that
                // width.
                _midX = ((_max - _min) * 0.5f + _min - 0.5f) * _fillOriginWidth;
                _fillWidth = (_max - _min) * _fillOriginWidth;
                fillTrans.localPosition = new Vector2(_midX, fillTrans.localPosition.y);
                fillTrans.sizeDelta = new Vector2(_fillWidth, fillTrans.sizeDelta.y);

                if (_fillChildTrans != null)
                {
                    // Moves the child the opposite way so it stays put while its parent fill
                    // moves.
                    _fillChildTrans.localPosition = new Vector2(-_midX, _fillChildTrans.localPosition.y);
                }
            }
        }

        #endregion

        #region public field

        public float minDiff = 0.1f;

        public Action<float> minChanged;
        public Action<float> maxChanged;

        public MinMaxSliderHandle minHandle;
        public MinMaxSliderHandle maxHandle;
        public RectTransform fillTrans;

        #endregion

        #region private method

        /// <summary>
        /// Expects the handles and fillTrans to be assigned, and fillTrans to have at least one
        /// child.
        /// </summary>
        private void Init()
        {
            _rectTrans = GetComponent<RectTransform>();
            _minTrans = minHandle.GetComponent<RectTransform>();
            _maxTrans = maxHandle.GetComponent<RectTransform>();
            _fillChildTrans = fillTrans.GetChild(0).GetComponent<RectTransform>();

            _sliderWidth = _rectTrans.sizeDelta.x;

            minHandle.valueChanged += OnMinChanged;
            maxHandle.valueChanged += OnMaxChanged;

            _fillOriginWidth = fillTrans.sizeDelta.x;
        }

        private void OnMinChanged(PointerEventData data)
        {
            _minV2 = Vector2.zero;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTrans,
                data.position, data.enterEventCamera, out _minV2))
            {
                // A local x of -width/2 maps to 0 and +width/2 maps to 1; if the point conversion
                // fails, nothing changes.
                _min = (_minV2.x + _sliderWidth * 0.5f) / _sliderWidth;
                //允许的最大值
                _min = Mathf.Clamp(_min, 0f, 1f - minDiff);

                if (minChanged != null)
                {
                    minChanged(_min);
                }

                //如果Max比Min小
                if (_max < _min + minDiff)
                {
                    // Pushes max along with min; for example, with a minDiff of 0.1 and max at
                    // 0.5, dragging min to 0.45 moves max to 0.55 and fires both callbacks.
                    _max = _min + minDiff;
                    if (maxChanged != null)
                    {
                        maxChanged(_max);
                    }
                }

                SetValue(_min, _max);
            }
        }

        private void OnMaxChanged(PointerEventData data)
        {
            _maxV2 = Vector2.zero;
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTrans,
                data.position, data.enterEventCamera, out _maxV2))
            {
                _max = (_maxV2.x + _sliderWidth * 0.5f) / _sliderWidth;
                //允许的最小值
                _max = Mathf.Clamp(_max, minDiff, 1f);

                if (maxChanged != null)
                {
                    maxChanged(_max);
                }

                //如果Min比Max大
                if (_min > _max - minDiff)
                {
                    // This mirrors OnMinChanged, so the gap between the values never drops below
                    // minDiff.
                    _min = _max - minDiff;
                    if (minChanged != null)
                    {
                        minChanged(_min);
                    }
                }

                SetValue(_min, _max);
            }
        }

        private void Awake()
        {
            Init();
        }

        #endregion

        #region private field

        private RectTransform _rectTrans;
        private RectTransform _minTrans;
        private RectTransform _maxTrans;
        private RectTransform _fillChildTrans;

        private float _min;
        private float _max;
        private float _sliderWidth;

        private float _minX;
        private float _maxX;
        private float _midX;
        private float _fillWidth;

        private Vector2 _minV2;
        private Vector2 _maxV2;

        private float _fillOriginWidth;

        #endregion
    }
}
