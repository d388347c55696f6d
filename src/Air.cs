/*
 * Obstacle variant that rotates at 0.4 times the speed the base Init leaves and starts centred at
 * x=0, y=0.
 */
using UnityEngine;

namespace Weltavex{
    public class Air : PlaneCollision
    {

        public override void Init(float centerDis, float halfY, float duration)
        {
            base.Init(centerDis, halfY, duration);
            rotateSpeed *= 0.4f;

            transform.position = new Vector3(0, 0, transform.position.z);
        }
    }

}
