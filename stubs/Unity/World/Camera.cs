// Stand-in for UnityEngine.Camera, CameraClearFlags and GeometryUtility: cameras keep their settings and do the
// perspective/orthographic projection maths from their transform; nothing is drawn.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float depth;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        float m_Aspect = -1f;

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.gameObject.tag == "MainCamera") return c;
                    // With no camera tagged MainCamera, this falls back to the first enabled
                    // camera, where Unity returns null.
                    if (first == null) first = c;
                }
                return first;
            }
        }

        int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public int pixelWidth { get { return Mathf.Max(1, (int)(TargetWidth * rect.width)); } }
        public int pixelHeight { get { return Mathf.Max(1, (int)(TargetHeight * rect.height)); } }
        public Rect pixelRect { get { return new Rect(TargetWidth * rect.x, TargetHeight * rect.y, pixelWidth, pixelHeight); } }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        /// <summary>
        /// This does nothing, while Unity renders the camera's view (into targetTexture when it is
        /// set).
        /// </summary>
        public void Render() { }

        // Half width and half height of the view at distance d in front of the camera.
        Vector2 HalfSize(float d)
        {
            float h = orthographic ? orthographicSize : d * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var hs = HalfSize(l.z);
            return new Vector3(0.5f + l.x / (2f * hs.x), 0.5f + l.y / (2f * hs.y), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var hs = HalfSize(position.z);
            var l = new Vector3((position.x - 0.5f) * 2f * hs.x, (position.y - 0.5f) * 2f * hs.y, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        /// <summary>A ray starting on the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }

    public static class GeometryUtility
    {
        /// <summary>The six frustum planes (left, right, bottom, top, near, far), normals pointing inwards.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float n = camera.nearClipPlane, f = camera.farClipPlane;
            System.Func<float, float, float, Vector3> p = (x, y, z) => camera.ViewportToWorldPoint(new Vector3(x, y, z));
            var inside = p(0.5f, 0.5f, (n + f) * 0.5f);
            System.Func<Vector3, Vector3, Vector3, Plane> plane = (a, b, c) =>
            {
                var normal = Vector3.Cross(b - a, c - a).normalized;
                if (Vector3.Dot(normal, inside - a) < 0f) normal = -normal;
                return new Plane(normal, -Vector3.Dot(normal, a));
            };
            return new[]
            {
                plane(p(0, 0, n), p(0, 1, n), p(0, 0, f)),
                plane(p(1, 0, n), p(1, 1, n), p(1, 0, f)),
                plane(p(0, 0, n), p(1, 0, n), p(0, 0, f)),
                plane(p(0, 1, n), p(1, 1, n), p(0, 1, f)),
                plane(p(0, 0, n), p(1, 0, n), p(0, 1, n)),
                plane(p(0, 0, f), p(1, 0, f), p(0, 1, f)),
            };
        }

        /// <summary>False when the box lies wholly behind one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            var c = bounds.center;
            var e = bounds.extents;
            foreach (var pl in planes)
            {
                var nm = pl.normal;
                float r = e.x * Mathf.Abs(nm.x) + e.y * Mathf.Abs(nm.y) + e.z * Mathf.Abs(nm.z);
                if (Vector3.Dot(nm, c) + pl.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
