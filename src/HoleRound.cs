/*
 * Scales the hole transform in x and y with halfY, leaving z at 1.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class HoleRound : PlaneCollision
	{
		public Transform hole;

		public float sizeFactor = 1f;

		public override void Init(float centerDis, float halfY, float duration)
		{
			base.Init(centerDis, halfY, duration);
			// With halfY 4 and sizeFactor 1.5, both axes scale to 6.
			float scale = halfY * this.sizeFactor;
			this.hole.localScale = new Vector3(scale, scale, 1f);
		}
	}
}
