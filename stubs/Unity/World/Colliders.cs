// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and MeshCollider: shapes placed by their transform,
// sized like Unity sizes a new collider (to the MeshFilter's mesh) when not set, used by raycasts and bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        public Bounds bounds { get { return WorldShape.ToWorld(transform, LocalBounds); } }

        // The box the shape fills in the collider's local space.
        internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }

        internal static Bounds MeshBounds(Component c)
        {
            var filter = c.GetComponent<MeshFilter>();
            return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        }

        /// <summary>Casts the ray against this collider only; a ray starting inside the shape does not hit it.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled || !gameObject.activeInHierarchy) return false;
            float distance;
            Vector3 normal;
            if (!Intersect(ray, out distance, out normal) || distance > maxDistance) return false;
            hitInfo.collider = this;
            hitInfo.distance = distance;
            hitInfo.point = ray.GetPoint(distance);
            hitInfo.normal = normal;
            return true;
        }

        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            return WorldShape.RayBox(transform, LocalBounds, ray, out distance, out normal);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size;
        [SerializeField] bool m_Fitted;

        void Fit()
        {
            if (m_Fitted) return;
            var b = MeshBounds(this);
            m_Center = b.center;
            m_Size = b.size;
            m_Fitted = true;
        }

        public Vector3 center { get { Fit(); return m_Center; } set { Fit(); m_Center = value; } }
        public Vector3 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }

        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius;
        [SerializeField] bool m_Fitted;

        void Fit()
        {
            if (m_Fitted) return;
            var b = MeshBounds(this);
            m_Center = b.center;
            m_Radius = Mathf.Max(b.extents.x, Mathf.Max(b.extents.y, b.extents.z));
            m_Fitted = true;
        }

        public Vector3 center { get { Fit(); return m_Center; } set { Fit(); m_Center = value; } }
        public float radius { get { Fit(); return m_Radius; } set { Fit(); m_Radius = value; } }

        internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * (2f * radius)); } }

        // The radius is scaled by the largest axis of the transform's scale, as in Unity.
        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            var s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            var c = transform.TransformPoint(center);
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = Vector3.Dot(oc, oc) - r * r;
            if (q < 0f) return false;
            float disc = b * b - q;
            if (disc < 0f || -b < 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] bool m_Fitted;

        public Mesh sharedMesh
        {
            get
            {
                if (!m_Fitted)
                {
                    var filter = GetComponent<MeshFilter>();
                    m_Mesh = filter != null ? filter.sharedMesh : null;
                    m_Fitted = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Fitted = true; }
        }

        /// <summary>
        /// Raycasts against a mesh collider test this box around the mesh rather than its triangles
        /// as Unity does, so a ray can report a hit on empty space inside the box.
        /// </summary>
        internal override Bounds LocalBounds { get { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); } }
    }

    // Local boxes placed in the world by a transform.
    static class WorldShape
    {
        public static Bounds ToWorld(Transform t, Bounds local)
        {
            Vector3 min = Vector3.zero, max = Vector3.zero;
            var c = local.center;
            var e = local.extents;
            for (int i = 0; i < 8; i++)
            {
                var p = t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                min = i == 0 ? p : new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = i == 0 ? p : new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Ray against a box in the transform's local space; the distance is in world units.</summary>
        public static bool RayBox(Transform t, Bounds local, Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            var o = t.InverseTransformPoint(ray.origin);
            var d = t.InverseTransformVector(ray.direction);
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            var n = Vector3.zero;
            if (!Slab(o.x, d.x, local.min.x, local.max.x, Vector3.right, ref tMin, ref tMax, ref n)) return false;
            if (!Slab(o.y, d.y, local.min.y, local.max.y, Vector3.up, ref tMin, ref tMax, ref n)) return false;
            if (!Slab(o.z, d.z, local.min.z, local.max.z, Vector3.forward, ref tMin, ref tMax, ref n)) return false;
            if (tMin < 0f || tMin > tMax) return false;
            distance = tMin;
            normal = (t.rotation * n).normalized;
            return true;
        }

        static bool Slab(float o, float d, float min, float max, Vector3 axis, ref float tMin, ref float tMax, ref Vector3 n)
        {
            if (Mathf.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            var n1 = -axis;
            if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; n1 = axis; }
            if (t1 > tMin) { tMin = t1; n = n1; }
            if (t2 < tMax) tMax = t2;
            return tMin <= tMax;
        }
    }
}
