/*
 * Moves a camera rig after target and shakes the main camera inside it. Start subscribes to status
 * changes and records the camera's local position. FixedUpdate eases the rig toward target in
 * every status but Ending. On Ending the rig is parented to the plane and tweened onto it while
 * the camera shakes. On Idle the shake is stopped, the camera is restored, and the rig is
 * unparented to the origin.
 */
using DG.Tweening;
using UnityEngine;

namespace Weltavex
{
    public class FollowCamera : MonoBehaviour
    {
        /// <summary>
        /// These static offsets are read here only when Ending begins, as the rig's local z and z
        /// rotation relative to the plane.
        /// </summary>
        public static float CameraZ = 0;
        public static float CameraRotZ = 0;
        public static FollowCamera Instance;

        public float posZLerp = 0.3f;
        public float posXYLerp = 0.5f;
        public float rotLerp = 0.3f;
        public float shakeStrength = 0.5f;
        public Transform target;

        private Transform _cam;
        private Vector3 _camLocalPos;
        private Vector3 _tempPos;

        void GameStatusChangeHandler(GameManager.GameStatusEnum status)
        {
            switch (status)
            {
                case GameManager.GameStatusEnum.Idle:
                    ShakeEndCallback();
                    transform.parent = null;
                    transform.position = Vector3.zero;
                    transform.rotation = Quaternion.identity;
                    break;

                case GameManager.GameStatusEnum.Gaming:
                    break;

                // On end the rig is parented to the plane at the configured offset, then pulled
                // onto it while the camera shakes. The rotation tween ignores timeScale.
                case GameManager.GameStatusEnum.Ending:
                    transform.parent = PlaneController.Instance.transform;
                    transform.localPosition = new Vector3(0, 0, CameraZ);
                    transform.localEulerAngles = new Vector3(0, 0, CameraRotZ);
                    
                    transform.DOLocalMoveZ(0, 1.5f);
                    transform.DOLocalRotate(Vector3.zero, 1.5f).SetUpdate(true);
                    Shake(shakeStrength);
                    break;
            }
        }

        void Shake(float strength)
        {
            // GameManager.End sets endDuration before raising the Ending event, so the shake uses
            // the new value. The 50 is the vibrato, and SetUpdate(true) keeps the shake running
            // when timeScale is 0.
            _cam.DOShakePosition(GameManager.Instance.endDuration, strength, 50).SetUpdate(true);
        }

        void ShakeEndCallback()
        {
            // Killing the camera's tweens and restoring the recorded position removes any offset
            // left by an unfinished shake.
            DOTween.Kill(_cam);
            _cam.localPosition = _camLocalPos;
        }
        
        void Start()
        {
            Instance = this;
            GameManager.GameStatusChange += GameStatusChangeHandler;

            _cam = Camera.main.transform;
            _camLocalPos = _cam.localPosition;
        }

        void FixedUpdate()
        {
            // Skipping Ending leaves the rig to the parenting and tweens set up for that status.
            if (target != null && GameManager.CurrStatus != GameManager.GameStatusEnum.Ending)
            {
                _tempPos = transform.position;
                _tempPos.x = Mathf.Lerp(_tempPos.x, target.position.x, posXYLerp);
                _tempPos.y = Mathf.Lerp(_tempPos.y, target.position.y, posXYLerp);
                _tempPos.z = Mathf.Lerp(_tempPos.z, target.position.z, posZLerp);
                transform.position = _tempPos;

                transform.localRotation = Quaternion.Lerp(transform.localRotation,
                    target.localRotation, rotLerp);
            }
           
        }
    }
}
