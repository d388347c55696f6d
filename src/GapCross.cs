/*
 * Four pieces swing between vertical and horizontal positions in a looping tween sequence. The
 * sequence starts paused, and a timer releases it so its phase is tied to when the plane arrives.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    public class GapCross : PlaneCollision
    {

        public Transform topLeft = null; //top left gap transform
        public Transform topRight = null; //top right gap transform
        public Transform bottomLeft = null; //bottom left gap transform
        public Transform bottomRight = null; //bottom right gap transform

        public float moveDuration; //gap move from original position to side time
        public float stayDuration; //stay at side time

        private Sequence _seq = null;

        public override void Init(float centerDis, float halfY, float duration)
        {
            base.Init(centerDis, halfY, duration);
            topLeft.localPosition = new Vector3(0, halfY, 0);
            topRight.localPosition = new Vector3(0, halfY, 0);
            bottomLeft.localPosition = new Vector3(0, -halfY, 0);
            bottomRight.localPosition = new Vector3(0, -halfY, 0);
            // Reduces the arrival time to its remainder within one move-plus-stay span.
            duration %= (moveDuration + stayDuration);
            if (_seq != null)
            {
                _seq.Kill(false);
            }
            _seq = DOTween.Sequence();
            // The left pieces meet at -halfY on x and the right pieces at +halfY.
            Tweener tTl = topLeft.DOLocalMove(new Vector3(-halfY, 0, 0), moveDuration);
            Tweener tTr = topRight.DOLocalMove(new Vector3(halfY, 0, 0), moveDuration);
            Tweener tBl = bottomLeft.DOLocalMove(new Vector3(-halfY, 0, 0), moveDuration);
            Tweener tBr = bottomRight.DOLocalMove(new Vector3(halfY, 0, 0), moveDuration);
            _seq.Append(tTl).Join(tTr).Join(tBl).Join(tBr).AppendInterval(stayDuration); //move to side simultaneously, then stay
            Tweener tToL = topLeft.DOLocalMove(new Vector3(0, halfY, 0), moveDuration);
            Tweener tToR = topRight.DOLocalMove(new Vector3(0, halfY, 0), moveDuration);
            Tweener tBoL = bottomLeft.DOLocalMove(new Vector3(0, -halfY, 0), moveDuration);
            Tweener tBoR = bottomRight.DOLocalMove(new Vector3(0, -halfY, 0), moveDuration);
            _seq.Append(tToL).Join(tToR).Join(tBoL).Join(tBoR).AppendInterval(stayDuration).SetLoops(-1); //move back to original position, then stay and loop
            // Example: move 1, stay 0.5 and duration 4.2 give a remainder of 1.2, so the timer
            // fires after 1.55 s or, at random, 3.05 s.
            float timerDuration = stayDuration * 0.7f + duration + (moveDuration + stayDuration) * Random.Range(0, 2) ;
            WTimerManager.AddTimer(timerDuration, DelayPlayCallback, this);
            // The pieces stay at their starting positions until DelayPlayCallback runs.
            _seq.Pause();
        }
        public override void SetDisactive()
        {
            base.SetDisactive();
            // Stops the endless loop when the collision is deactivated.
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
