/*
 * Sets the top and bottom transforms apart by halfY plus a minDis margin on each side.
 */
using UnityEngine;

namespace Weltavex
{
	public class WaveUnit : PlaneCollision
	{
		public Transform top;

		public Transform bottom;

		public float minDis = 0.5f;

		public override void Init(float centerDis, float halfY, float duration)
		{
			base.Init(centerDis, halfY, duration);
			// With halfY 3 and minDis 0.5, the parts sit at 3.5 and -3.5.
			this.top.localPosition = new Vector3(0f, halfY + this.minDis, 0f);
			this.bottom.localPosition = new Vector3(0f, -halfY - this.minDis, 0f);
		}
	}
}
