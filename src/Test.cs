/*
 * Test behaviour: sets the target frame rate to 30 and logs once when the status is walk or weak.
 * It then moves its object forward by 16 units per second.
 */
using UnityEngine;

namespace Weltavex
{
    public class Test : MonoBehaviour
    {
        public enum Status
        {
            Run,
            walk,
            weak
        }

        public Status currStatus = Status.walk;

        void Start()
        {
            Application.targetFrameRate = 30;

            switch (currStatus)
            {
                case Status.walk:
                case Status.weak:
                    Debug.Log("???");
                    break;
            }
        }

        void Update()
        {
            // Scaling by deltaTime keeps the speed at 16 units per second whatever the frame rate.
            transform.position += Vector3.forward * 16 * Time.deltaTime;
        }
    }
}
