using UnityEngine;
using VacuumShaders.CurvedWorld;

namespace Fly
{
    /// <summary>
    /// The Curved World runner example: the scene manager, road chunks that move past and a car
    /// with its rigidbody; each is removed once it passes behind or falls.
    /// </summary>
    public static class RunnerScene
    {
        public static void Build()
        {
            GameObject cam = Kit.MainCamera(Kit.Root("Main Camera"));
            cam.transform.position = new Vector3(0, 5, -10);
            cam.AddComponent<CurvedWorld_Controller>();

            Kit.Root("SceneManager").AddComponent<Runner_SceneManager>();
            for (int i = 0; i < 2; i++)
            {
                GameObject chunk = Kit.Root("Chunk" + i);
                chunk.transform.position = new Vector3(0, 0, i * 60);
                Kit.Child(chunk, "Road").AddComponent<MeshRenderer>();
                chunk.AddComponent<Runner_Chunk>();
            }
            GameObject car = Kit.Root("Car");
            car.AddComponent<BoxCollider>();
            car.AddComponent<Rigidbody>();
            Kit.Child(car, "Body").AddComponent<MeshRenderer>();
            car.AddComponent<Runner_Car>();
        }
    }
}
