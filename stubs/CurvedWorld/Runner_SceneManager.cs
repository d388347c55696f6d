// Stand-in for Curved World's runner example scene manager (VacuumShaders.CurvedWorld.Runner_SceneManager): the speed the scene moves at, and removal of its cars and chunks (Runner_Car, Runner_Chunk in src).
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class Runner_SceneManager : MonoBehaviour
    {
        public static Runner_SceneManager get;
        // The direction the scene moves in.
        public static Vector3 moveVector = new Vector3(0, 0, -1);

        public float speed = 10;

        private void Awake()
        {
            get = this;
        }

        public void DestroyCar(MonoBehaviour car)
        {
            Destroy(car.gameObject);
        }

        public void DestroyChunk(MonoBehaviour chunk)
        {
            Destroy(chunk.gameObject);
        }
    }
}
