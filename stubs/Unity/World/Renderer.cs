// Stand-in for UnityEngine.Renderer, MeshRenderer, SpriteRenderer, MeshFilter and Mesh: they hold materials, meshes
// and sprites and report world bounds; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        // Materials this renderer made its own copy of (renderer.material / materials); a copied renderer makes its own.
        [NonSerialized] HashSet<Material> m_Owned;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        Material Own(int i)
        {
            if (m_Owned == null) m_Owned = new HashSet<Material>();
            var m = m_Materials[i];
            if (m == null) m = new Material(Shader.Find("Standard"));
            else if (!m_Owned.Contains(m)) m = new Material(m) { name = m.name + " (Instance)" };
            m_Owned.Add(m);
            return m_Materials[i] = m;
        }

        /// <summary>This renderer's own copy of its first material (made on first use; a default one if it has none).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                return Own(0);
            }
            set { sharedMaterial = value; }
        }

        /// <summary>This renderer's own copies of all its materials.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        /// <summary>World box of the mesh (or sprite); a unit cube at the transform when there is neither.</summary>
        public Bounds bounds { get { return WorldShape.ToWorld(transform, LocalBounds); } }

        internal virtual Bounds LocalBounds { get { return Collider.MeshBounds(this); } }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        internal override Bounds LocalBounds { get { return sprite != null ? sprite.bounds : base.LocalBounds; } }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] Mesh m_Owned;

        /// <summary>This filter's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh != m_Owned)
                    sharedMesh = m_Owned = new Mesh { name = sharedMesh.name + " Instance", vertices = sharedMesh.vertices, bounds = sharedMesh.bounds };
                return sharedMesh;
            }
            set { sharedMesh = m_Owned = value; }
        }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];

        public Bounds bounds { get; set; }

        /// <summary>Setting the vertices recalculates the bounds.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
