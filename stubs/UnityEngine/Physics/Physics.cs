// Stand-in for the engine's physics (Collider, Collision, Rigidbody, RaycastHit): no simulation; the host sends triggers.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Rigidbody : Component
    {
        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }
    }

    public struct RaycastHit
    {
    }
}
