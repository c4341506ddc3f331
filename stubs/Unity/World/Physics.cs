// Stand-in for UnityEngine.Physics and RaycastHit: raycasts test the rays against the shapes of the active, enabled
// colliders (boxes and meshes by their oriented local box, spheres exactly); there is no collision solving.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        /// <summary>The transform of the Rigidbody the collider is attached to (on it or a parent), else the collider's.</summary>
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                var body = collider.GetComponentInParent<Rigidbody>();
                return body != null ? body.transform : collider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }

        /// <summary>Every hit along the ray, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, maxDistance))
                    hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
