/*
 * Resets the pedestal rotation and places it randomly, then runs the base Init, which enables the
 * colliders.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class Roller : PlaneCollision
	{
		public Transform pedestal;

		public float speed;

		public float pedestalRange;

		public override void Init(float centerDis, float halfY, float duration)
		{
			this.pedestal.localEulerAngles = Vector3.zero;
			if (this.pedestalRange > 0f)
			{
				// The pedestal is placed only when pedestalRange is positive, and the chosen point
				// is scaled by that range.
				this.pedestal.localPosition = new UnityRandom().PointOnRing(90f, 91f) * this.pedestalRange;
			}
			base.Init(centerDis, halfY, duration);
		}

		public override void SetDisactive()
		{
			base.SetDisactive();
		}
	}
}
