// Stand-in for UnityEngine.Object: identity, Unity's "destroyed equals null" comparison, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            var o = other as Object;
            return o is not null && this == o;
        }
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        internal static bool IsNull(Object o) => o is null || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate (see Clone.cs for the copy rules)
        public static Object Instantiate(Object original) => Clone.Instantiate(original, null, false, false, default, default);
        public static Object Instantiate(Object original, Transform parent) => Clone.Instantiate(original, parent, false, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone.Instantiate(original, null, true, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

        // ---- Destroy: Destroy waits for the end of the frame (or t seconds), DestroyImmediate acts now
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// This stub ignores allowDestroyingAssets and destroys any object; Unity refuses to
        /// destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.m_DontDestroyOnLoad = true;
        }

        // ---- Find: scene objects that are active (Resources.FindObjectsOfTypeAll includes inactive ones and assets)
        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Engine.FindAll(type, false)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var o in Engine.FindAll(typeof(T), false)) r.Add((T)o);
            return r.ToArray();
        }
    }
}
