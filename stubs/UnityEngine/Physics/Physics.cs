// Stand-in for the engine's physics (Collider, Collision, Rigidbody, RaycastHit): no simulation; the host sends triggers.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Collision
    {
        public Collider collider;

        public GameObject gameObject
        {
            get { return collider != null ? collider.gameObject : null; }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }
}
