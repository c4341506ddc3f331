// Stand-in for UnityEngine.GameObject: component list, active state, tags/layers, messages by name, Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only RequireReceiver is defined in this stub, while Unity's enum also has
    /// DontRequireReceiver, so callers here cannot ask SendMessage to stay silent when no component
    /// has the method.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver = 0 }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;            // built out of the scene (prefab / resource); never awake, never updated
        internal bool m_DontDestroyOnLoad;
        internal bool m_Destroying;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { Engine.Refresh(this, false); }
        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            Engine.Refresh(this, false);
        }

        internal GameObject(string name, bool rect)
        {
            m_Name = name ?? "";
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is stored in this stub, while Unity accepts only layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any non-null string is stored in this stub, and null becomes "Untagged"; Unity throws
        /// for a tag that is not defined in its tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                {
                    var g = t.m_GameObject;
                    if (!g.m_ActiveSelf || g.m_Destroyed || g.m_Destroying || g.m_IsAsset) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.Refresh(this, true);
        }

        // ---- components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(RectTransform).IsAssignableFrom(type)) return MakeRectTransform();
            if (typeof(Transform).IsAssignableFrom(type)) { Debug.LogError("A GameObject can only have one Transform."); return null; }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in rc.Types)
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Refresh(this, false);
            return c;
        }

        // Unity swaps the Transform for a RectTransform when a UI component asks for one
        RectTransform MakeRectTransform()
        {
            if (m_Transform is RectTransform r) return r;
            var old = m_Transform;
            var rt = new RectTransform { m_GameObject = this, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[Engine.IndexOfRef(old.m_Parent.m_Children, old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var ch in rt.m_Children) ch.m_Parent = rt;
            old.m_Children.Clear();
            m_Components[0] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }
        public T[] GetComponents<T>() { var r = new List<T>(); GetComponents(r); return r.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) results.Add(t);
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var t in GetComponentsInChildren<T>(includeInactive)) return t;
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var r = new List<T>();
            CollectChildren(m_Transform, includeInactive, c => { if (c is T t) r.Add(t); });
            return r.ToArray();
        }
        static void CollectChildren(Transform t, bool includeInactive, Action<Component> add)
        {
            var g = t.m_GameObject;
            if (!includeInactive && !g.ActiveChain) return;
            foreach (var c in g.m_Components) if (!c.m_Destroyed) add(c);
            for (int i = 0; i < t.m_Children.Count; i++) CollectChildren(t.m_Children[i], includeInactive, add);
        }

        // active up the chain, ignoring whether the tree is a scene object or an asset (queries on prefabs use this)
        internal bool ActiveChain
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_Destroyed) return false;
                return true;
            }
        }

        public T GetComponentInParent<T>()
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.ActiveChain) { var c = t.m_GameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        // ---- messages by name (to every component declaring the method; inactive objects get none, as in Unity)
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool any = false;
            foreach (var c in m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                var m = Messages.For(c.GetType()).Find(methodName);
                if (m == null) continue;
                any = true;
                Messages.Call(c, m, value);
            }
            return any;
        }

        // ---- finding
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            var path = name.TrimStart('/').Split('/');
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                var t = go.m_Transform;
                bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.m_Parent; ok = t != null && t.name == path[i]; }
                if (ok && (!rooted || t.m_Parent == null)) return go;
            }
            return null;
        }
    }
}
