// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke), plus the per-type message cache.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_Live, m_Started;   // Awake called / OnEnable state / Start called

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        internal override string GetName() => m_GameObject != null ? m_GameObject.name : m_Name;
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value ?? ""; }
        internal virtual bool EnabledFlag => true;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null && !m_Destroyed) Engine.Refresh(m_GameObject, false);
            }
        }
        public bool isActiveAndEnabled => m_Live;
        internal override bool EnabledFlag => m_Enabled;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal int m_CoroutineCount;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        // Invoke uses scaled time; it keeps running while the behaviour is disabled, stops when it is destroyed
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, 0f);
        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
    }

    /// <summary>Unity messages of one component type, found by reflection (public or private instance methods, base classes too).</summary>
    internal sealed class Messages
    {
        internal sealed class Msg { public MethodInfo Method; public int Argc; }

        static readonly Dictionary<Type, Messages> s_ByType = new Dictionary<Type, Messages>();
        readonly Type m_Type;
        readonly Dictionary<string, Msg> m_Found = new Dictionary<string, Msg>();
        public readonly Msg Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;

        Messages(Type t)
        {
            m_Type = t;
            Awake = Find("Awake"); OnEnable = Find("OnEnable"); Start = Find("Start"); Update = Find("Update");
            FixedUpdate = Find("FixedUpdate"); LateUpdate = Find("LateUpdate"); OnDisable = Find("OnDisable"); OnDestroy = Find("OnDestroy");
        }

        public static Messages For(Type t)
        {
            Messages m;
            if (!s_ByType.TryGetValue(t, out m)) s_ByType[t] = m = new Messages(t);
            return m;
        }

        public Msg Find(string name)
        {
            Msg r;
            if (m_Found.TryGetValue(name, out r)) return r;
            for (var t = m_Type; r == null && t != null && t != typeof(Object); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n > 1) continue;
                    if (r == null || n == 0) r = new Msg { Method = mi, Argc = n };
                }
            m_Found[name] = r;
            return r;
        }

        /// <summary>Calls a message; exceptions are logged like Unity does, an IEnumerator result runs as a coroutine.</summary>
        public static void Call(Component c, Msg m, object arg)
        {
            if (m == null) return;
            try
            {
                object[] args = m.Argc == 0 ? null : new[] { arg };
                if (args != null && arg == null && m.Method.GetParameters()[0].ParameterType.IsValueType)
                    args[0] = Activator.CreateInstance(m.Method.GetParameters()[0].ParameterType);
                var r = m.Method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any IEnumerator result starts a coroutine here, even one returned by Awake or
                // Update, which Unity does not run as coroutines.
                if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (Exception ex) { Debug.LogException(ex, c); }
        }
    }
}
