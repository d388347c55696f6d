/*
 * Scales the laser uniformly in all three axes by halfY times scaleFactor.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class LaserFixed : PlaneCollision
	{
		public Transform laser;

		public float scaleFactor;

		public override void Init(float centerDis, float halfY, float duration)
		{
			base.Init(centerDis, halfY, duration);
			this.laser.localScale = Vector3.one * halfY * this.scaleFactor;
		}
	}
}
