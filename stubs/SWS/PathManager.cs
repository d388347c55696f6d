// Stand-in for Simple Waypoint System's PathManager: a path given by its waypoints.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;

        // Makes the path run through these waypoints; parenting them under the path (makeChildren) is left out, as the callers pass false.
        public void Create(Transform[] waypoints, bool makeChildren)
        {
            this.waypoints = waypoints;
        }
    }
}
