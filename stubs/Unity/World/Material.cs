// Stand-in for UnityEngine.Material and Shader: a material keeps its shader, keywords and property values
// (by property id); shaders are named handles. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        /// <summary>A unique id per property name, the same for every call with that name.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = -1;
        Dictionary<int, object> m_Values = new Dictionary<int, object>();
        HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy of the source's shader, values and keywords.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            m_Values = new Dictionary<int, object>(source.m_Values);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        T Get<T>(int id, T missing)
        {
            object v;
            return m_Values.TryGetValue(id, out v) && v is T ? (T)v : missing;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
        // An unset colour reads as white, the usual default of a shader's colour property.
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get(nameID, Color.white); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { m_Values[nameID] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }
    }
}
