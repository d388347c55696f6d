/*
 * Spaces the collision children around an opening sized by halfY, with alternate children nudged
 * up or down by disDiff.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class HoleRect : PlaneCollision
	{
		public Transform[] collisionArr;

		public float disDiff = 1.5f;

		public float minDis = 22f;

		public override void Init(float centerDis, float halfY, float duration)
		{
			base.Init(centerDis, halfY, duration);
			int sign = 1;
			for (int i = 0; i < this.collisionArr.Length; i++)
			{
				// With halfY 3 and defaults, even indices sit at 26.5 and odd ones at 23.5.
				float y = halfY + this.minDis + this.disDiff * sign;
				this.collisionArr[i].localPosition = new Vector3(0f, y);
				sign = -sign;
			}
		}
	}
}
