/*
 * Acts as the base class for obstacles. Init enables the colliders and SetDisactive disables them,
 * and both use activeFlag, so repeated calls do nothing. Subclasses call the base Init and then
 * lay out their own parts from halfY. Update works only while the obstacle is active, and it turns
 * either rotateTrans or the obstacle itself at rotateSpeed.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
	public class PlaneCollision : MonoBehaviour
	{
		public enum collisionTypeEnum
		{
			Gap,
			Hole,
			Air,
			Laser,
			StickRoller,
			LaserWave,
			StickWave,
			Flow
		}

		public enum collisionShapeEnum
		{
			Rect,
			Round,
			Triangle,
			Null
		}

		public enum rotateTypeEnum
		{
			Stay,
			Rotate,
			RotateUnlimited
		}

		public PlaneCollision.collisionTypeEnum collisionType;

		public PlaneCollision.collisionShapeEnum collisionShape;

		public PlaneCollision.rotateTypeEnum rotateType;

		public float thickness = 1f;

		[HideInInspector]
		public float rotateSpeed;

		public Vector3 rotateAxis = Vector3.forward;

		public bool mustRotate;

		public int codeName;

		[HideInInspector]
		public int id;

		public Transform rotateTrans;

		public bool showThroughFX = true;

		[HideInInspector]
		public bool activeFlag;

		public virtual void Init(float centerDis, float halfY, float duration)
		{
			// Colliders are turned on only when moving from inactive to active.
			if (!this.activeFlag)
			{
				Collider[] colliders = base.GetComponentsInChildren<Collider>();
				for (int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = true;
				}
				this.activeFlag = true;
			}
		}

		public virtual void SetDisactive()
		{
			if (this.activeFlag)
			{
				Collider[] colliders = base.GetComponentsInChildren<Collider>();
				for (int i = 0; i < colliders.Length; i++)
				{
					// Colliders on layer 9 stay enabled when the obstacle is deactivated.
					if (colliders[i].gameObject.layer != 9)
					{
						colliders[i].enabled = false;
					}
				}
				this.activeFlag = false;
			}
		}

		private void Update()
		{
			if (!this.activeFlag)
			{
				return;
			}
			// A rotateSpeed of zero skips both the pull and the turn.
			if (this.rotateSpeed == 0f)
			{
				return;
			}
			if (Time.deltaTime <= 0f)
			{
				return;
			}
			if (this.rotateType == PlaneCollision.rotateTypeEnum.Rotate)
			{
				Vector3 target = PlaneController.Instance.transform.position;
				// In Rotate mode, while more than 80 units ahead of the plane in z, the obstacle
				// moves 30% of the way toward the plane's x and y each frame and keeps its own z.
				if (base.transform.position.z - target.z > 80f)
				{
					target.z = base.transform.position.z;
					base.transform.position = Vector3.Lerp(base.transform.position, target, 0.3f);
				}
			}
			if (this.rotateType != PlaneCollision.rotateTypeEnum.Stay)
			{
				// Rotates only the chosen child if one is set, so the root position is left alone.
				if (this.rotateTrans != null)
				{
					this.rotateTrans.Rotate(this.rotateAxis, this.rotateSpeed * Time.deltaTime);
				}
				else
				{
					base.transform.Rotate(this.rotateAxis, this.rotateSpeed * Time.deltaTime);
				}
			}
		}
	}
}
