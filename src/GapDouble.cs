/*
 * A middle piece slides between two fixed pieces, down and then up with pauses, in an endless
 * sequence that stays paused until a timer starts it.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    public class GapDouble : PlaneCollision
    {
        public Transform top = null; //top gap transform
        public Transform bottom = null; //bottom gap transform
        public Transform middle = null; //middle gap transform

        public float moveDuration; //gap move from original position to opposite time
        public float stayDuration; //stay at opposite time
        private Sequence _seq = null;

        public override void Init(float centerDis, float halfY, float duration)
        {
            base.Init(centerDis, halfY, duration);
            // The middle piece is stretched three times in y, and the top and bottom pieces sit
            // 1.5 beyond ±halfY.
            middle.localScale = new Vector3(1, 3, 1);
            middle.localPosition = new Vector3(0, halfY, 0);
            top.localPosition = new Vector3(0, 1.5f + halfY, 0);
            bottom.localPosition = new Vector3(0, -1.5f - halfY, 0);
            duration %= (moveDuration + stayDuration);
            if(_seq != null)
            {
                _seq.Kill(false);
            }
            _seq = DOTween.Sequence();
            Tweener tDown = middle.DOLocalMoveY(-halfY, moveDuration);
            Tweener tUp = middle.DOLocalMoveY(halfY, moveDuration);
            // One loop lasts twice the sum of moveDuration and stayDuration.
            _seq.Append(tDown).AppendInterval(stayDuration).Append(tUp).AppendInterval(stayDuration).SetLoops(-1);
            // Same start delay as GapCross: 0.7 of a stay, plus the arrival time modulo move plus
            // stay, plus one extra span at random.
            float timerDuration = stayDuration * 0.7f + duration + (moveDuration + stayDuration) * Random.Range(0, 2);
            WTimerManager.AddTimer(timerDuration, DelayPlayCallback, this);
            _seq.Pause();
        }
        public override void SetDisactive()
        {
            base.SetDisactive();
            _seq.Kill(false);
        }
        #region event handler
        private void DelayPlayCallback(WSimpleBundle bundle)
        {
            _seq.Play();
        }
        #endregion
    }
}
