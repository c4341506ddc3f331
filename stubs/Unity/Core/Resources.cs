// Stand-in for UnityEngine.Resources. Assets come from builders registered with Engine.RegisterResource(path, build),
// built once (out of the scene, like prefabs) and cached. A path nobody registered gives a blank placeholder of the
// asked type (Sprite, Texture2D, AudioClip, Material...), or null with a warning for GameObjects, components and
// untyped loads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim().Trim('/');
        internal static IEnumerable<Object> Cached() => s_Cache.Values;
        internal static void ClearCache() => s_Cache.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            path = Normalize(path);
            Object obj;
            if (!s_Cache.TryGetValue(path, out obj) || Object.IsNull(obj))
            {
                Func<Object> build;
                if (Engine.s_Resources.TryGetValue(path, out build))
                {
                    obj = Engine.Asset(build);
                    if (obj != null) s_Cache[path] = obj;
                }
            }
            if (obj != null)
            {
                if (type.IsInstanceOfType(obj)) return obj;
                if (typeof(Component).IsAssignableFrom(type) && obj is GameObject go) return go.GetComponent(type);
                return null;
            }
            return Placeholder(path, type);
        }

        static Object Placeholder(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogWarning("Resources.Load: nothing registered at '" + path + "'");
                return null;
            }
            string key = type.FullName + ":" + path;
            Object obj;
            if (s_Cache.TryGetValue(key, out obj) && !Object.IsNull(obj)) return obj;
            obj = Blank(type, 0);
            if (obj == null) { Debug.LogWarning("Resources.Load: nothing registered at '" + path + "'"); return null; }
            obj.name = path.Substring(path.LastIndexOf('/') + 1);
            s_Cache[key] = obj;
            return obj;
        }

        // a parameterless constructor, else the shortest one fed with small blank values (a 2x2 texture, a material on a blank shader)
        static Object Blank(Type type, int depth)
        {
            var ctors = type.GetConstructors(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            Array.Sort(ctors, (a, b) => a.GetParameters().Length.CompareTo(b.GetParameters().Length));
            foreach (var c in ctors)
            {
                var ps = c.GetParameters();
                var args = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    var pt = ps[i].ParameterType;
                    if (pt == typeof(int)) args[i] = 2;
                    else if (pt == typeof(string)) args[i] = "";
                    else if (pt.IsValueType) args[i] = Activator.CreateInstance(pt);
                    else if (typeof(Object).IsAssignableFrom(pt) && pt != type && depth < 1) ok = (args[i] = Blank(pt, depth + 1)) != null;
                    else ok = false;
                }
                if (!ok) continue;
                try { return (Object)c.Invoke(args); }
                catch (Exception) { }
            }
            return null;
        }

        public static Object[] FindObjectsOfTypeAll(Type type) => Engine.FindAll(type, true).ToArray();

        /// <summary>The stand-in holds no native memory; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(true);

        /// <summary>In Unity the asset stays usable (it reloads on use); only GameObjects and components are refused.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
        }
    }
}
