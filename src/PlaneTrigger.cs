/*
 * Sorts the plane's trigger contacts by game status and collider name. During Gaming, a "Channel"
 * collider counts as a pass, "Wall" ends the run as a wall hit, and anything else ends it as an
 * obstacle hit; during Ending, contacts only play a sound.
 */
using UnityEngine;

namespace Weltavex
{
    /*
     * 飞机触发碰撞
     * 
     */
    public class PlaneTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            switch (GameManager.CurrStatus)
            {
                case GameManager.GameStatusEnum.Gaming:
                    if (other.name.Equals("Channel"))
                    {
                        // Reads the effect flag from the gate above the channel, then moves the
                        // spawner's current collision on, which is the count that Rewind later
                        // builds its path from.
                        var gate = other.GetComponentInParent<PlaneCollision>();
                        PlaneController.PassThrough(gate.showThroughFX);
		                CollisionSpawner.Instance.RefreshCurrCollision();
                    }
                    else if (other.name.Equals("Wall"))
                    {
                        PlaneController.Collision(true);
                    }
                    else
                    {
                        // Expects the obstacle's PlaneCollision two parents above the collider and
                        // passes its codeName as the index in the end reason.
                        PlaneController.Collision(false, other.transform.parent.parent.gameObject.GetComponent<PlaneCollision>().codeName);
                    }
                    break;
                case GameManager.GameStatusEnum.Ending:
                    AudioManager.PlayThrough();
                    break;
            }
        }
    }
}
