/*
 * Lays out each collision child at a starting height, then tweens it to a height based on halfY.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class HoleClosing : PlaneCollision
	{
		public Transform[] collisionArr;

		public float disDiff = 1.5f;

		public float minDis = 22f;

		public float halfYScale = 0.2f;

		public override void Init(float centerDis, float halfY, float duration)
		{
			base.Init(centerDis, halfY, duration);
			int sign = 1;
			// Start delay is the z gap beyond 30 divided by gameZSpeed: a gap of 90 at speed 30
			// gives 2 seconds.
			float delay = (base.transform.position.z - PlaneController.Instance.transform.position.z - 30f) / PlaneController.Instance.gameZSpeed;
			float moveTime = 30f / PlaneController.Instance.gameZSpeed + 0.2f;
			for (int i = 0; i < this.collisionArr.Length; i++)
			{
				// Stops earlier tweens so a repeated Init does not stack moves.
				this.collisionArr[i].DOKill(false);
				// Sign alternates, so with defaults the children start at 27.5, 24.5, 27.5 and so
				// on.
				float y = 4f + this.minDis + this.disDiff * sign;
				this.collisionArr[i].localPosition = new Vector3(0f, y);
				y += halfY * this.halfYScale - 4f;
				this.collisionArr[i].DOLocalMoveY(y, moveTime, false).SetDelay(delay).SetEase(Ease.Linear);
				sign = -sign;
			}
		}
	}
}
