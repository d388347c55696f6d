/*
 * While the game status equals followStatus, this object keeps its x and y and takes the plane's z
 * each frame. In any other status it stays wherever it was left.
 */
using UnityEngine;
using GameStatusEnum = Weltavex.GameManager.GameStatusEnum;

namespace Weltavex
{
    public class FollowByGameStatus : MonoBehaviour
    {
        public GameStatusEnum followStatus;
        void Update()
        {
            if (GameManager.CurrStatus == followStatus)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, PlaneController.Instance.transform.position.z);
            }
        }
    }
}
