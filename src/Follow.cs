/*
 * Pins this object to the world z axis, with x and y at zero, level with the plane's z every
 * frame.
 */
using UnityEngine;

namespace Weltavex
{
    public class Follow : MonoBehaviour
    {
        void Update()
        {
            transform.position = new Vector3(0, 0, PlaneController.Instance.transform.position.z);
        }
    }
}
