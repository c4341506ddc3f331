// The player loop of the Unity stand-in (not a Unity type): frames, message order, coroutines, Invoke timers, Destroy,
// scene and resource registration. A frame (Step): Start for new components, FixedUpdate steps of Time.fixedDeltaTime
// (then WaitForFixedUpdate coroutines), BeforeUpdate hooks, Update, Invoke timers, scene-load progress, coroutines,
// LateUpdate, AfterLateUpdate hooks, WaitForEndOfFrame coroutines, pending Destroys, then pending scene loads.
// Objects made while a scene builder (or Instantiate) runs get Awake/OnEnable when it returns, as Unity does after
// loading a scene, so builders can set fields first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- settings
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        public static bool Online = true;
        public static RuntimePlatform Platform = RuntimePlatform.IPhonePlayer;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Scene names in build order (index = Application.loadedLevel).</summary>
        public static readonly List<string> SceneNames = new List<string>();
        public static event Action<string> SceneLoaded;
        /// <summary>Per-frame hooks for stand-ins that are not components (event system, frame streams).</summary>
        public static event Action BeforeUpdate, AfterLateUpdate;
        /// <summary>Raised at the end of Reset so other stand-ins can drop their static state.</summary>
        public static event Action AfterReset;

        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<Object>> s_Resources = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
            if (!SceneNames.Contains(name)) SceneNames.Add(name);
        }
        public static void RegisterResource(string path, Func<Object> build) { s_Resources[Resources.Normalize(path)] = build; }

        /// <summary>Builds a prefab-like object out of the scene: no Awake, no Update, not found by Find; Instantiate it.</summary>
        public static T Asset<T>(Func<T> build) where T : Object
        {
            s_AssetDepth++;
            try { return build(); }
            finally { s_AssetDepth--; }
        }

        // ---- objects
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<GameObject> s_Assets = new List<GameObject>();
        static bool s_ObjectsDirty;
        static int s_AssetDepth, s_DeferDepth;
        static readonly List<GameObject> s_Deferred = new List<GameObject>();

        internal static void Register(GameObject go)
        {
            if (s_AssetDepth > 0) { go.m_IsAsset = true; s_Assets.Add(go); }
            else s_Objects.Add(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            if (s_ObjectsDirty) { s_Objects.RemoveAll(g => g.m_Destroyed); s_Assets.RemoveAll(g => g.m_Destroyed); s_ObjectsDirty = false; }
            return s_Objects;
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (var g in SceneObjects()) if (g.m_Transform.m_Parent == null) { if (g.m_Transform == t) return i; i++; }
            return 0;
        }

        // by reference: Unity's equality makes all destroyed objects equal to each other
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class => list.FindIndex(x => ReferenceEquals(x, item));
        internal static void RemoveRef<T>(List<T> list, T item) where T : class { int i = IndexOfRef(list, item); if (i >= 0) list.RemoveAt(i); }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var r = new List<GameObject>();
            void Add(Transform t) { r.Add(t.m_GameObject); for (int i = 0; i < t.m_Children.Count; i++) Add(t.m_Children[i]); }
            Add(go.m_Transform);
            return r;
        }

        internal static List<Object> FindAll(Type type, bool includeInactiveAndAssets)
        {
            var r = new List<Object>();
            void Scan(List<GameObject> list)
            {
                foreach (var go in list)
                {
                    if (go.m_Destroyed || (!includeInactiveAndAssets && !go.activeInHierarchy)) continue;
                    if (type.IsInstanceOfType(go)) r.Add(go);
                    foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
                }
            }
            Scan(SceneObjects());
            if (includeInactiveAndAssets)
            {
                Scan(s_Assets);
                foreach (var o in Resources.Cached()) if (!(o is GameObject) && !o.m_Destroyed && type.IsInstanceOfType(o)) r.Add(o);
            }
            return r;
        }

        // ---- life cycle (Awake, OnEnable, OnDisable) kept in step with active/enabled state
        struct Entry { public Component C; public Messages.Msg M; }
        static readonly List<Entry> s_Updates = new List<Entry>(), s_LateUpdates = new List<Entry>(), s_FixedUpdates = new List<Entry>();
        static List<Component> s_PendingStart = new List<Component>();
        static bool s_ListsDirty;

        internal static void BeginDefer() { s_DeferDepth++; }
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            while (s_Deferred.Count > 0)
            {
                var list = s_Deferred.ToArray();
                s_Deferred.Clear();
                foreach (var g in list) Refresh(g, true);
            }
        }

        internal static void Refresh(GameObject go, bool recurse)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            if (s_DeferDepth > 0) { s_Deferred.Add(go); return; }
            if (recurse) foreach (var g in Subtree(go)) RefreshOne(g);
            else RefreshOne(go);
        }

        static void RefreshOne(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || c.m_GameObject != go) continue;
                var msgs = Messages.For(c.GetType());
                if (!c.m_Awoken && go.activeInHierarchy)
                {
                    c.m_Awoken = true;
                    if (msgs.Update != null) s_Updates.Add(new Entry { C = c, M = msgs.Update });
                    if (msgs.LateUpdate != null) s_LateUpdates.Add(new Entry { C = c, M = msgs.LateUpdate });
                    if (msgs.FixedUpdate != null) s_FixedUpdates.Add(new Entry { C = c, M = msgs.FixedUpdate });
                    Messages.Call(c, msgs.Awake, null);
                    if (c.m_Destroyed) continue;
                }
                bool live = c.m_Awoken && go.activeInHierarchy && c.EnabledFlag;
                if (live && !c.m_Live)
                {
                    c.m_Live = true;
                    if (!c.m_Started) s_PendingStart.Add(c);
                    Messages.Call(c, msgs.OnEnable, null);
                }
                else if (!live && c.m_Live)
                {
                    c.m_Live = false;
                    Messages.Call(c, msgs.OnDisable, null);
                }
                if (c is MonoBehaviour mb && mb.m_CoroutineCount > 0 && !go.activeInHierarchy) StopCoroutines(mb, x => true);
            }
        }

        /// <summary>Sends a message to the enabled components of an active object that declare it.</summary>
        internal static void Notify(GameObject go, string message, object arg = null)
        {
            if (go == null || go.m_IsAsset || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
                if (c.m_Live && !c.m_Destroyed) Messages.Call(c, Messages.For(c.GetType()).Find(message), arg);
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var go in SceneObjects().ToArray()) Notify(go, message, arg);
        }

        /// <summary>The app sent to the background (true) or brought back (false): OnApplicationFocus and
        /// OnApplicationPause to every active object, in the order a phone's player sends them.</summary>
        public static void Pause(bool paused)
        {
            if (paused) { Broadcast("OnApplicationFocus", false); Broadcast("OnApplicationPause", true); }
            else { Broadcast("OnApplicationPause", false); Broadcast("OnApplicationFocus", true); }
        }

        /// <summary>OnApplicationQuit to every active object; no frame runs after it.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            QuitRequested = true;
        }

        static void FlushStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var list = s_PendingStart;
                s_PendingStart = new List<Component>();
                foreach (var c in list)
                    if (!c.m_Destroyed && c.m_Live && !c.m_Started)
                    {
                        c.m_Started = true;
                        Messages.Call(c, Messages.For(c.GetType()).Start, null);
                    }
            }
        }

        static void RunList(List<Entry> list)
        {
            int n = list.Count;
            for (int i = 0; i < n; i++)
            {
                var e = list[i];
                if (e.C.m_Live && e.C.m_Started && !e.C.m_Destroyed) Messages.Call(e.C, e.M, null);
            }
        }

        // ---- destroy
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();

        internal static void QueueDestroy(Object o, float t) { s_PendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        static void ProcessDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            var list = s_PendingDestroy.ToArray();
            s_PendingDestroy.Clear();
            foreach (var p in list)
            {
                if (Object.IsNull(p.Key)) continue;
                if (p.Value <= Time.time) DestroyNow(p.Key);
                else s_PendingDestroy.Add(p);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c) DestroyComponent(c);
            else o.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            var tree = Subtree(go);
            foreach (var g in tree) g.m_Destroying = true;
            foreach (var g in tree) RefreshOne(g);   // OnDisable, coroutines stop
            foreach (var g in tree)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Messages.Call(c, Messages.For(c.GetType()).OnDestroy, null);
            foreach (var g in tree)
            {
                foreach (var c in g.m_Components) { c.m_Destroyed = true; if (c is MonoBehaviour mb) ForgetBehaviour(mb); }
                g.m_Destroyed = true;
            }
            var parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                RemoveRef(parent.m_Children, go.m_Transform);
                Notify(parent.m_GameObject, "OnTransformChildrenChanged");
            }
            s_ObjectsDirty = s_ListsDirty = true;
        }

        static void DestroyComponent(Component c)
        {
            var msgs = Messages.For(c.GetType());
            if (c.m_Live) { c.m_Live = false; Messages.Call(c, msgs.OnDisable, null); }
            if (c.m_Awoken) Messages.Call(c, msgs.OnDestroy, null);
            c.m_Destroyed = true;
            if (c.m_GameObject != null) RemoveRef(c.m_GameObject.m_Components, c);
            if (c is MonoBehaviour mb) ForgetBehaviour(mb);
            s_ListsDirty = true;
        }

        static void ForgetBehaviour(MonoBehaviour mb)
        {
            if (mb.m_CoroutineCount > 0) StopCoroutines(mb, x => true);
            CancelInvokes(mb, null);
        }

        // ---- coroutines
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static int s_FixedSteps;

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            owner.m_CoroutineCount++;
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                var top = c.m_Stack[c.m_Stack.Count - 1];
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, c.m_Owner); Finish(c); return; }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Add(nested); continue; }
                c.m_Wait = y;
                c.m_YieldFrame = Time.frameCount;
                c.m_FixedMark = s_FixedSteps;
                if (y is WaitForSeconds w) c.m_Until = Time.time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Owner.m_CoroutineCount--;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var c in s_Coroutines) if (!c.m_Done && ReferenceEquals(c.m_Owner, mb) && which(c)) Finish(c);
        }

        // phase 0: after Update, 1: after a FixedUpdate step, 2: end of frame
        static void ResumeCoroutines(int phase)
        {
            for (int i = 0; i < s_Coroutines.Count; i++)
            {
                var c = s_Coroutines[i];
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }

        static bool Ready(Coroutine c, int phase)
        {
            var y = c.m_Wait;
            if (y is WaitForEndOfFrame) return phase == 2;
            if (y is WaitForFixedUpdate) return phase == 1 && s_FixedSteps > c.m_FixedMark;
            if (phase != 0 || Time.frameCount <= c.m_YieldFrame) return false;
            if (y is WaitForSeconds) return Time.time >= c.m_Until;
            if (y is Coroutine other) return other.m_Done;
            if (y is AsyncOperation op) return op.isDone;
            return true;
        }

        // ---- Invoke timers
        sealed class InvokeEntry { public MonoBehaviour Owner; public string Name; public float Due, Rate; public int Frame; public bool Dead; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            if (mb.m_Destroyed) return;
            s_Invokes.Add(new InvokeEntry { Owner = mb, Name = name, Due = Time.time + time, Rate = rate, Frame = Time.frameCount });
        }
        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            foreach (var e in s_Invokes) if (ReferenceEquals(e.Owner, mb) && (name == null || e.Name == name)) e.Dead = true;
        }

        static void RunInvokes()
        {
            int n = s_Invokes.Count;
            for (int i = 0; i < n; i++)
            {
                var e = s_Invokes[i];
                if (e.Dead) continue;
                if (e.Owner.m_Destroyed) { e.Dead = true; continue; }
                if (Time.frameCount <= e.Frame || Time.time < e.Due) continue;
                // Find also accepts a method with one parameter, which Call then invokes with null
                // or that parameter type's default value; Unity's Invoke only calls parameterless
                // methods.
                var m = Messages.For(e.Owner.GetType()).Find(e.Name);
                if (m == null) { e.Dead = true; Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Name + " couldn't be called."); continue; }
                if (e.Rate > 0) { while (e.Due <= Time.time) e.Due += e.Rate; }
                else e.Dead = true;
                Messages.Call(e.Owner, m, null);
            }
            s_Invokes.RemoveAll(x => x.Dead);
        }

        // ---- scenes
        internal static string s_LoadedLevelName = "";
        internal static float s_LevelLoadTime;
        static readonly List<KeyValuePair<int, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<int, AsyncOperation>>();
        static readonly List<KeyValuePair<int, AsyncOperation>> s_AsyncLoads = new List<KeyValuePair<int, AsyncOperation>>();
        static bool s_InStep;

        internal static int SceneIndex(string name)
        {
            int i = SceneNames.IndexOf(name);
            if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        static bool ValidScene(int index)
        {
            if (index >= 0 && index < SceneNames.Count && s_Scenes.ContainsKey(SceneNames[index])) return true;
            Debug.LogError("Scene with build index " + index + " couldn't be loaded (no builder registered).");
            return false;
        }

        /// <summary>Loads at the end of the current frame when called during a frame, else at once.</summary>
        internal static void LoadLevel(int index)
        {
            if (!ValidScene(index)) return;
            if (s_InStep) s_PendingLoads.Add(new KeyValuePair<int, AsyncOperation>(index, null));
            else LoadSceneNow(index);
        }

        internal static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation();
            if (!ValidScene(index)) { op.Complete(); return op; }
            s_AsyncLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
            return op;
        }

        static void UpdateAsyncLoads()
        {
            for (int i = 0; i < s_AsyncLoads.Count; i++)
            {
                var p = s_AsyncLoads[i];
                if (Time.frameCount <= p.Value.m_StartFrame) continue;
                if (!p.Value.allowSceneActivation) continue;
                s_PendingLoads.Add(p);
                s_AsyncLoads.RemoveAt(i--);
            }
        }

        static void LoadSceneNow(int index)
        {
            string name = SceneNames[index];
            foreach (var go in SceneObjects().ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            s_LoadedLevelName = name;
            BeginDefer();
            try { s_Scenes[name](); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { EndDefer(); }
            s_LevelLoadTime = Time.time;
            Broadcast("OnLevelWasLoaded", index);
            SceneLoaded?.Invoke(name);
        }

        // ---- the frame
        public static void Step(float seconds = 1f / 60f)
        {
            if (s_InStep) throw new InvalidOperationException("Engine.Step called from inside a frame");
            s_InStep = true;
            try
            {
                Time.BeginFrame(seconds);
                Input.BeginFrame();
                FlushStarts();
                // Unlike Unity, no Time.maximumDeltaTime cap limits the catch-up. For example,
                // Step(1f) with a fixedDeltaTime of 0.02 runs all 50 FixedUpdate steps in this one
                // frame.
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f && Time.fixedDeltaTime > 0)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    Time.s_InFixed = true;
                    try { RunList(s_FixedUpdates); }
                    finally { Time.s_InFixed = false; }
                    s_FixedSteps++;
                    ResumeCoroutines(1);
                }
                BeforeUpdate?.Invoke();
                FlushStarts();
                RunList(s_Updates);
                RunInvokes();
                UpdateAsyncLoads();
                ResumeCoroutines(0);
                RunList(s_LateUpdates);
                AfterLateUpdate?.Invoke();
                ResumeCoroutines(2);
                // Destroys run here after the WaitForEndOfFrame coroutines, so those coroutines
                // still see objects destroyed earlier in the frame. Unity removes such objects
                // before rendering, which is ahead of its end-of-frame coroutines.
                ProcessDestroys();
                while (s_PendingLoads.Count > 0)
                {
                    var p = s_PendingLoads[0];
                    s_PendingLoads.RemoveAt(0);
                    LoadSceneNow(p.Key);
                    p.Value?.Complete();
                }
                s_Coroutines.RemoveAll(c => c.m_Done);
                if (s_ListsDirty)
                {
                    s_Updates.RemoveAll(e => e.C.m_Destroyed); s_LateUpdates.RemoveAll(e => e.C.m_Destroyed); s_FixedUpdates.RemoveAll(e => e.C.m_Destroyed);
                    s_ListsDirty = false;
                }
                Input.EndFrame();
            }
            finally { s_InStep = false; }
        }

        /// <summary>Destroys everything, clears registrations, puts time back to 0 and settings (except PersistentDataPath) to defaults.</summary>
        public static void Reset()
        {
            s_DeferDepth = 0; s_AssetDepth = 0; s_Deferred.Clear();
            foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            foreach (var go in s_Assets.ToArray()) if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear(); s_Assets.Clear(); s_Deferred.Clear();
            s_Updates.Clear(); s_LateUpdates.Clear(); s_FixedUpdates.Clear(); s_PendingStart.Clear();
            s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear(); s_PendingLoads.Clear(); s_AsyncLoads.Clear();
            s_Scenes.Clear(); SceneNames.Clear(); s_Resources.Clear(); Resources.ClearCache();
            s_LoadedLevelName = ""; s_LevelLoadTime = 0; s_FixedSteps = 0;
            Online = true; Platform = RuntimePlatform.IPhonePlayer; QuitRequested = false;
            Time.Reset(); Input.Reset(); Screen.Reset(); PlayerPrefs.Drop(); Application.ResetSettings();
            AfterReset?.Invoke();
        }
    }
}
