/*
 * Moves every laser child to a height just beyond halfY and stretches it across the opening.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class LaserRect : PlaneCollision
	{
		public Transform[] laserArr;

		public float minDis = 2f;

		public float laserWidth = 0.5f;

		public override void Init(float centerDis, float halfY, float duration)
		{
			base.Init(centerDis, halfY, duration);
			float laserOffset = halfY + this.minDis;
			// With halfY 3 and defaults, the offset is 5 and the length 10.5, covering both sides
			// plus one width.
			float laserLength = laserOffset * 2f + this.laserWidth;
			for (int i = 0; i < this.laserArr.Length; i++)
			{
				this.laserArr[i].localPosition = new Vector3(0f, laserOffset, 0f);
				this.laserArr[i].localScale = new Vector3(laserLength, 1f, this.laserWidth);
			}
		}
	}
}
