/*
 * Places the top and bottom child transforms halfY above and below the centre when the obstacle is
 * set up, after the base class enables its colliders.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class GapNormal : PlaneCollision
	{
		public Transform top;

		public Transform bottom;

		public float idleY = 5f;

		public float moveDurationOffset = -0.5f;

		public float halfYScale = 0.8f;

		public Ease ease = Ease.Linear;

		public float moveLead = 30f;

		public override void Init(float centerDis, float halfY, float duration)
		{
			base.Init(centerDis, halfY, duration);
			// Mirrored offsets: with halfY 3, top sits at y 3 and bottom at y -3.
			this.top.localPosition = new Vector3(0f, halfY, 0f);
			this.bottom.localPosition = new Vector3(0f, -halfY, 0f);
		}
	}
}
