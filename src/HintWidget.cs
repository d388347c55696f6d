/*
 * Shows a dismissable hint panel. Open fades it in, stamps the real time and makes the panel's
 * button call Close. Close does nothing until stayDuration seconds have passed, then hides the
 * panel and saves HintShowFlag in PlayerPrefs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    public class HintWidget : MonoBehaviour
    {
        #region 公开属性和事件


        #endregion 公开属性和事件

        #region 私有属性和事件

        public static HintWidget Instance;

        private CanvasGroup _cg;
        private float _openTS;

        public float stayDuration = 2f;

        #endregion 私有属性和事件

        #region Methods 公开方法和Unity方法

        public void Close()
        {
            // Real time is used, so taps made too early are ignored even when Time.timeScale
            // changes.
            if (Time.realtimeSinceStartup - _openTS > stayDuration)
            {
                _cg.DOFade(0f, 0.5f);
                _cg.blocksRaycasts = false;
                
                // Removing the listeners keeps a later Open from adding a second copy of Close.
                GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                PlayerPrefs.SetInt("HintShowFlag", 1);
            }
        }

        public void Open()
        {
            _cg.DOFade(1f, 0.5f);
            _cg.blocksRaycasts = true;

            _openTS = Time.realtimeSinceStartup;
            
            GetComponentInChildren<Button>().onClick.AddListener(Close);
        }

        #endregion Methods 公开方法和Unity方法

        #region UnityMethods 公开方法和Unity方法

        private void Awake()
        {
            Instance = this;
            _cg = GetComponent<CanvasGroup>();
        }

        #endregion UnityMethods 公开方法和Unity方法
    }
}
