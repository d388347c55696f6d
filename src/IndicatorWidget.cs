/*
 * Shows a loading overlay with a logo that pulses in a loop. Open fades the panel in, plays the
 * looping sequence and sets ShowFlag. Close fades the panel out and clears ShowFlag.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    public class IndicatorWidget : MonoBehaviour
    {
        #region 公开属性和事件


        public static IndicatorWidget Instance;
        private static bool _ShowFlag;

        /// <summary>
        /// True between Open and Close; it is static, so it can be read without the instance.
        /// </summary>
        public static bool ShowFlag
        {
            get { return _ShowFlag; }
        }

        public CanvasGroup loadingCG;

        public float fadeInDuration = 1f;
        public float fadeOutDuration = 1f;
        public float hideDuration = 1f;

        public Ease fadeInEase;
        public Ease fadeOutEase;

        #endregion 公开属性和事件

        #region 私有属性和事件

        private CanvasGroup _cg;

        private Sequence _seq;

        #endregion 私有属性和事件

        #region Methods 公开方法和Unity方法

        public void Close()
        {
            _cg.DOFade(0f, 0.5f);
            _cg.blocksRaycasts = false;

            _ShowFlag = false;
        }

        public void Open()
        {
            _cg.DOFade(1f, 0.5f);
            _cg.blocksRaycasts = true;

            //加载logo循环播放
            if (_seq == null)
            {
                // Built only on the first Open and replayed on later calls; DOKill first stops
                // other tweens on loadingCG. With the default settings one loop is 1 s in, 1 s out
                // and 1 s hidden.
                _seq = DOTween.Sequence();
                loadingCG.DOKill();
                _seq.Append(loadingCG.DOFade(1f, fadeInDuration).SetEase(fadeInEase));
                _seq.Append(loadingCG.DOFade(0f, fadeOutDuration).SetEase(fadeOutEase));
                _seq.AppendInterval(hideDuration);
                _seq.SetLoops(-1);
            }
            _seq.Play();

            _ShowFlag = true;
        }

        #endregion Methods 公开方法和Unity方法

        #region UnityMethods 公开方法和Unity方法

        private void Start()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
        }

        #endregion UnityMethods 公开方法和Unity方法
    }
}
