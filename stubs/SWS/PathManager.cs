// Stand-in for Simple Waypoint System's PathManager: a path given by its waypoints.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;

        // Makes the path run through these waypoints; with makeChildren they are also parented under the path.
        public void Create(Transform[] waypoints, bool makeChildren)
        {
            this.waypoints = waypoints;
            if (makeChildren)
            {
                foreach (Transform waypoint in waypoints)
                    waypoint.parent = transform;
            }
        }
    }
}
