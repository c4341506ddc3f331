// Instantiate for the Unity stand-in: a deep copy of a GameObject tree with its components' fields.
// Copied ("serialized") fields: public or [SerializeField], not [NonSerialized], static, const or readonly.
// Values: primitives, enums, strings and structs as they are; UnityEngine.Object references remapped to the clone when
// they point inside the copied tree, else kept; arrays and List<T> element by element with the same rule;
// [Serializable] plain classes deep-copied with the same rule; anything else (delegates, interfaces, dictionaries,
// other classes) is left as the clone's constructor made it.
// Fields declared by types of the stand-in assembly (built-ins such as Renderer, Text, Animator) are ALL copied
// except [NonSerialized] ones: the stand-ins mark their runtime state [NonSerialized].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // IsNotSerialized / TypeAttributes.Serializable read the [NonSerialized] / [Serializable] marks

namespace UnityEngine
{
    internal static class Clone
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Stubs = typeof(Object).Assembly;

        sealed class RefEq : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) => ReferenceEquals(a, b);
            public int GetHashCode(Object o) => RuntimeHelpers.GetHashCode(o);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>(new RefEq());
            GameObject clone;
            Engine.BeginDefer();
            try
            {
                clone = CreateTree(srcGo, map);
                foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
                clone.m_Name = srcGo.name + "(Clone)";
                var t = clone.m_Transform;
                var st = srcGo.m_Transform;
                if (parent != null) t.SetParent(parent, false);
                if (hasPose) { t.rotation = rot; t.position = pos; }
                else if (parent == null || worldStays) { t.rotation = st.rotation; t.position = st.position; }
                Engine.Refresh(clone, true);
            }
            finally { Engine.EndDefer(); }
            Object result;
            return original is GameObject ? clone : map.TryGetValue(original, out result) ? result : null;
        }

        static GameObject CreateTree(GameObject src, Dictionary<Object, Object> map)
        {
            var st = src.m_Transform;
            var go = new GameObject(src.name, st is RectTransform);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            var t = go.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && t is RectTransform r)
            {
                r.m_AnchorMin = sr.m_AnchorMin; r.m_AnchorMax = sr.m_AnchorMax; r.m_AnchoredPosition = sr.m_AnchoredPosition;
                r.m_SizeDelta = sr.m_SizeDelta; r.m_Pivot = sr.m_Pivot;
            }
            map[src] = go;
            map[st] = t;
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                var sc = src.m_Components[i];
                if (sc.m_Destroyed) continue;
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.m_GameObject = go;
                go.m_Components.Add(c);
                map[sc] = c;
            }
            foreach (var child in st.m_Children)
            {
                var cg = CreateTree(child.m_GameObject, map);
                cg.m_Transform.m_Parent = t;
                t.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        // assets (materials, scriptable objects...): a copy constructor when the type has one, else a field copy
        static Object CloneAsset(Object original)
        {
            var type = original.GetType();
            Object copy;
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { type }, null);
            if (ctor != null) copy = (Object)ctor.Invoke(new object[] { original });
            else
            {
                copy = (Object)Activator.CreateInstance(type, true);
                CopyFields(original, copy, new Dictionary<Object, Object>(new RefEq()), 0);
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform);

        static bool HasSerializeField(FieldInfo f) => f.IsDefined(typeof(SerializeField), true);

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (IsCore(t)) continue;
                bool builtIn = t.Assembly == s_Stubs;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (!builtIn && (f.IsInitOnly || !(f.IsPublic || HasSerializeField(f)))) continue;
                    object v;
                    if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
                }
            }
        }

        static bool IsFramework(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace != null && (t.Namespace.StartsWith("System") || t.Namespace.StartsWith("Microsoft")));

        static bool IsPlainSerializable(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
            && (t.Attributes & TypeAttributes.Serializable) != 0 && !IsFramework(t);

        static bool IsListType(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool Copyable(Type t)
        {
            // Any struct counts as copyable here, even one without [Serializable]; Unity's
            // serializer skips fields of custom structs that are not marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            // Recursing this way lets nested lists and jagged arrays pass and get copied, though
            // Unity's serializer does not serialize such nested collections.
            if (IsListType(t)) return Copyable(t.GetGenericArguments()[0]);
            return IsPlainSerializable(t);
        }

        static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            if (!Copyable(type)) return false;
            // A null plain-class field stays null in the clone; Unity's serializer does not keep
            // null for a [Serializable] class field and gives the clone a new instance there.
            if (v == null) return true;
            if (v is Object o) { Object m; result = map.TryGetValue(o, out m) ? m : o; return true; }
            if (type.IsValueType || v is string) { result = v; return true; }
            if (type.IsArray)
            {
                var a = (Array)v; var et = type.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { object e; TryCopy(a.GetValue(i), et, map, depth, out e); na.SetValue(e, i); }
                result = na; return true;
            }
            if (IsListType(type))
            {
                var l = (IList)v; var et = type.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var x in l) { object e; TryCopy(x, et, map, depth, out e); nl.Add(e); }
                result = nl; return true;
            }
            if (depth >= 10) return true;   // Unity's nesting limit for serializable classes
            // The runtime type is used when it is serializable, so a derived object in a
            // base-typed field keeps its type; Unity's serializer, without SerializeReference,
            // stores such a field as its declared type.
            var rt = IsPlainSerializable(v.GetType()) ? v.GetType() : type;
            object copy;
            try { copy = Activator.CreateInstance(rt, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(rt); }
            CopyFields(v, copy, map, depth + 1);
            result = copy;
            return true;
        }
    }
}
