/*
 * Two pieces start apart and close vertically toward the gap once the plane comes within 30 units.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    public class GapClosing : PlaneCollision
    {
        public float halfYScale = 0.1f; //scale curr halfY to gap height

        public Transform top = null;
        public Transform bottom = null;

        public override void Init(float centerDis, float halfY, float duration)
        {
            base.Init(centerDis, halfY, duration);
            // Stops leftover tweens from earlier use without completing them.
            top.DOKill(false);
            bottom.DOKill(false);
            top.localPosition = new Vector3(0, 5, 0);
            bottom.localPosition = new Vector3(0, -5, 0);
            // Example: 130 units ahead at speed 50 gives a 2 s delay and a 0.8 s move.
            float delay = (transform.position.z - PlaneController.Instance.transform.position.z - 30) / PlaneController.Instance.gameZSpeed;
            float moveTime = 30f / PlaneController.Instance.gameZSpeed + 0.2f;
            top.DOLocalMoveY(halfY * halfYScale, moveTime).SetDelay(delay).SetEase(Ease.Linear);
            bottom.DOLocalMoveY(-halfY * halfYScale, moveTime).SetDelay(delay).SetEase(Ease.Linear);
        }
    }
}
