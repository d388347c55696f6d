/*
 * A moving obstacle: after the base setup, its inner transform gets a random size, swings in x and
 * y along a random line following a sine wave, and spins on two randomly chosen axes during each
 * physics step while active.
 */
using UnityEngine;

namespace Weltavex
{
    public class Flow : PlaneCollision
    {
        public float xyRangeLimit; //x, y range limit
        public float rotSpeedLimit; //rot limit
        public float waveTimeLimitLow; //wave cycle time limit
        public float waveTimeLimitHigh; //wave cycle time limit
        public float scaleLimitLow;
        public float scaleLimitHigh;
    
        private float _time; //counting time
        private Vector2 _moveRange; //[-xyRangeLimit, xyRangeLimit]
        private Vector3 _rotSpeed; 
        private float _waveTimeFactor; //timeFactor = duration / timeLimit
        private Vector2 _xyPos;
        private float _maxRangeFactor;

        public override void Init(float centerDis, float halfY, float duration)
        {
            base.Init(centerDis, halfY, duration);
            _time = 0;
            rotateTrans.localScale = Vector3.one * Random.Range(scaleLimitLow, scaleLimitHigh);
            // One of the three axes gets no spin, and the other two get speeds within
            // ±rotSpeedLimit degrees per second.
            int stillAxis = Random.Range(0, 3);
            rotateTrans.localEulerAngles = Vector3.zero;
            switch (stillAxis) {
                case 0:
                    _rotSpeed = new Vector3(0, Random.Range(-rotSpeedLimit, rotSpeedLimit), Random.Range(-rotSpeedLimit, rotSpeedLimit));
                    break;
                case 1:
                    _rotSpeed = new Vector3(Random.Range(-rotSpeedLimit, rotSpeedLimit), 0, Random.Range(-rotSpeedLimit, rotSpeedLimit));
                    break;
                case 2:
                    _rotSpeed = new Vector3(Random.Range(-rotSpeedLimit, rotSpeedLimit), Random.Range(-rotSpeedLimit, rotSpeedLimit), 0);
                    break;
            }
            _moveRange = new Vector2(Random.Range(-xyRangeLimit, xyRangeLimit), Random.Range(-xyRangeLimit, xyRangeLimit));
            // Wider swings get periods nearer waveTimeLimitHigh. With xyRangeLimit 2 the largest
            // magnitude is 2.83, so a range of (1,1) gives t 0.5, and low 2 with high 4 then means
            // a 3 s period. If Start has not run yet, _maxRangeFactor is 0 and the period is
            // waveTimeLimitLow.
            _waveTimeFactor = 1f / Mathf.Lerp(waveTimeLimitLow, waveTimeLimitHigh, _moveRange.magnitude * _maxRangeFactor);
        }
        void Start()
        {
            // Inverse of the largest possible _moveRange magnitude, which turns that magnitude
            // into a 0–1 Lerp factor.
            _maxRangeFactor = 1f / new Vector2(xyRangeLimit, xyRangeLimit).magnitude;
        }
        void FixedUpdate()
        {
            if (activeFlag)
            {
                _time += Time.deltaTime;
                // Swings back and forth through the local origin along _moveRange while keeping
                // the local z.
                _xyPos = _moveRange * Mathf.Sin(2 * Mathf.PI * _time * _waveTimeFactor);
                rotateTrans.localPosition = new Vector3(_xyPos.x, _xyPos.y, rotateTrans.localPosition.z);
                rotateTrans.localEulerAngles += _rotSpeed * Time.deltaTime;
            }
        }
    }
}
