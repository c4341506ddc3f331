// Stand-in for UnityEngine.Collision and ContactPoint. Nothing here detects collisions; a caller builds a Collision
// and sends it as the OnCollisionEnter/Stay/Exit message to the object that was hit.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    /// <summary>What the receiver learns about a collision: the other collider, the relative velocity and the contacts.</summary>
    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }
}
