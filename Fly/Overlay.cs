using UnityEngine;

namespace Fly
{
    /// <summary>
    /// Layout the host cannot work out without geometry: this object lies over the objects in
    /// over, so while a tap can reach it, it takes their taps (e.g. the Zen panel's buy and video
    /// masks over its start button).
    /// </summary>
    public class Overlay : MonoBehaviour
    {
        public GameObject[] over;
    }
}
