// Stand-in for Curved World's controller (VacuumShaders.CurvedWorld.CurvedWorld_Controller): holds the world's bend that the shaders would use.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public static CurvedWorld_Controller get;

        [SerializeField]
        private Vector2 _bend;

        private void Awake()
        {
            get = this;
        }

        public void SetBend(Vector2 bend)
        {
            _bend = bend;
        }

        public Vector2 GetBend()
        {
            return _bend;
        }
    }
}
