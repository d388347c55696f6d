/*
 * Plays a timed run of localized hint lines over a CanvasGroup panel. Open pauses an ongoing game,
 * fades the panel in, and picks the hint set for the current input type. When the fade ends,
 * RefreshText shows hint _currIndex and starts a timer for HideText. HideText fades the line out
 * and calls RefreshText again for the next hint. Past the last hint, Close fades the panel out,
 * unpauses the game, and cancels the timer and text tweens.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex
{
    public class GuideWidget : MonoBehaviour
    {
        [Serializable]
        public class GuideData
        {
            public string[] guideStrKey;
            /// <summary>
            /// Durations are cumulative end times, one per key; each hint stays up for the
            /// difference from the previous entry.
            /// </summary>
            public float[] guideStrDuration;
        }
        public GuideData touchGuideData;
        public GuideData gyroGuideData;
        public Text hintText;

        private CanvasGroup _cg;
        private GuideData _currData;
        private int _currIndex;
        private WTimerManager.Timer _timer;

        public static GuideWidget Instance;

        private void Close()
        {
            // SetUpdate(true) runs the fades on unscaled time, so they still play while the game
            // is paused.
            _cg.DOFade(0, 0.5f).SetUpdate(true);
            _cg.blocksRaycasts = false;

            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                if (GameManager.Pause)
                {
                    GameManager.Pause = false;
                }
            }

            WTimerManager.RemoveTimer(ref _timer);
            hintText.DOKill();
        }

        public void Open()
        {
            if (GameManager.CurrStatus == GameManager.GameStatusEnum.Gaming)
            {
                if (!GameManager.Pause)
                {
                    GameManager.Pause = true;
                }
            }

            // Text starts only after the panel fade completes, through OpenComplete.
            _cg.DOFade(1, 0.5f).SetUpdate(true).OnComplete(OpenComplete);
            _cg.blocksRaycasts = true;

            // Any other input type leaves _currData as it was from the last Open.
            switch (InputManager.InputType)
            {
                case InputManager.inputTypeEnum.Gyro:
                    _currData = gyroGuideData;
                    break;
                // The stick, a thumb on the screen too, has no hints of its own.
                case InputManager.inputTypeEnum.Stick:
                case InputManager.inputTypeEnum.Touch:
                    _currData = touchGuideData;
                    break;
            }
            // Every Open restarts the run from the first hint.
            _currIndex = 0;
        }

        private void HideText(WSimpleBundle bundle)
        {
            // RefreshText runs after the fade-out, so hints alternate fade-out then next-in.
            hintText.DOFade(0, 0.3f).SetUpdate(true).OnComplete(RefreshText);
        }

        private void OpenComplete()
        {
            RefreshText();
        }

        private void PlayComplete()
        {
            Close();
        }

        private void RefreshText()
        {
            // Past the last key, the guide closes.
            if (_currData.guideStrKey != null && _currData.guideStrKey.Length > 0 && _currData.guideStrKey.Length > _currIndex)
            {
                hintText.text = I2.Loc.ScriptLocalization.Get(_currData.guideStrKey[_currIndex]);
                hintText.DOFade(1, 0.3f).SetUpdate(true);

                // E.g. durations [2, 5] keep the first hint for 2 seconds and the second for 3.
                float time = _currData.guideStrDuration[_currIndex];
                if (_currIndex > 0)
                {
                    time -= _currData.guideStrDuration[_currIndex-1];
                }
                _timer = WTimerManager.AddTimer(time, HideText, this, true);

                _currIndex++;
            }
            else
            {
                PlayComplete();
            }
        }

        private void Start()
        {
            // Open depends on _cg from here, so it can only be used after Start has run.
            Instance = this;

            _cg = GetComponent<CanvasGroup>();
        }
    }
}
