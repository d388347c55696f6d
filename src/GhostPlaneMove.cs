/*
 * Makes an object sway around the local position recorded by Init, which is zero before Init runs.
 * Local x and y follow a sine of period waveTime with amplitudes moveSpeed.x and moveSpeed.y.
 * Local z advances by moveSpeed.z per second, and the angles turn by rotSpeed per second.
 */
using UnityEngine;

namespace Weltavex
{
    public class GhostPlaneMove : MonoBehaviour
    {
        public Vector3 moveSpeed;
        public Vector3 rotSpeed;
        public float waveTime;

        private float _time;
        private Vector3 _defaultPos;

        public void Init()
        {
            _defaultPos = transform.localPosition;
        }
        
        void FixedUpdate()
        {
            _time += Time.deltaTime;
            var pos = moveSpeed * Mathf.Sin(Mathf.PI*2*_time/waveTime) + _defaultPos;
            transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z + moveSpeed.z * Time.deltaTime);
            transform.localEulerAngles += rotSpeed * Time.deltaTime;
        }
    }
}
