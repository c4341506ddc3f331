// Stand-in for Unity's Mecanim: Animator, AnimatorStateInfo, RuntimeAnimatorController and
// StateMachineBehaviour. No controller assets exist, so a host describes the few state machines the
// game relies on through a small public API: controller.AddState(name, length, behaviours...) and
// controller.AddTransition(from, to, parameter, value) (also callable on the Animator, which then makes
// its own controller). Rules:
// - each layer has a current state; the first state added to a layer is its default, entered on the
//   animator's first update;
// - Play(name[, layer, normalizedTime]) enters a state on the next update; an unknown name becomes a
//   1 s state of its own;
// - normalizedTime = time in state / length, advancing by Time.deltaTime * speed; it goes past 1
//   (a looping state counts loops, as Unity does);
// - a transition fires when its parameter is a set trigger (consumed) or a bool equal to its value,
//   or, with no parameter, when normalizedTime reaches 1 (exit time); from == null means any state;
// - behaviours of a state get OnStateExit/OnStateEnter on every change and OnStateUpdate each update.
// StateMachineBehaviour derives from Object (Unity: ScriptableObject, which nothing here needs); create one with new.
// Disabling the animator (or its GameObject) resets states and parameters, as Unity does by default.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string name;
            public int layer;
            public float length = 1f;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        public class Transition
        {
            public string from;
            public string to;
            public string parameter;
            public bool value = true;
        }

        public List<State> states = new List<State>();
        public List<Transition> transitions = new List<Transition>();

        /// <summary>Adds a state on layer 0. Each behaviour gets its Awake now, as Unity calls it when an animator
        /// creates its behaviours.</summary>
        public State AddState(string name, float length = 1f, params StateMachineBehaviour[] behaviours)
        {
            return AddState(0, name, length, behaviours);
        }

        public State AddState(int layer, string name, float length, params StateMachineBehaviour[] behaviours)
        {
            var state = new State { name = name, layer = layer, length = length };
            states.Add(state);
            foreach (var b in behaviours)
            {
                state.behaviours.Add(b);
                var awake = b.GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (awake != null) awake.Invoke(b, null);
            }
            return state;
        }

        /// <summary>from null = any state; parameter null = on exit time (normalizedTime reaches 1).</summary>
        public void AddTransition(string from, string to, string parameter = null, bool value = true)
        {
            transitions.Add(new Transition { from = from, to = to, parameter = parameter, value = value });
        }

        internal State Find(string name, int layer)
        {
            foreach (var s in states)
                if ((layer < 0 || s.layer == layer) && (s.name == name || Animator.LayerName(s.layer) + "." + s.name == name)) return s;
            return null;
        }

        internal State Default(int layer)
        {
            foreach (var s in states) if (s.layer == layer) return s;
            return null;
        }

        internal int LayerCount()
        {
            int n = 1;
            foreach (var s in states) n = Math.Max(n, s.layer + 1);
            return n;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly int m_FullPath, m_Name;

        internal AnimatorStateInfo(RuntimeAnimatorController.State state)
        {
            m_FullPath = Animator.StringToHash(Animator.LayerName(state.layer) + "." + state.name);
            m_Name = Animator.StringToHash(state.name);
        }

        public int fullPathHash { get { return m_FullPath; } }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return m_FullPath != 0 && (h == m_FullPath || h == m_Name);
        }
    }

    public class Animator : Behaviour
    {
        private class Layer
        {
            public RuntimeAnimatorController.State state, pending;
            public float time, pendingTime;
        }

        [SerializeField] private RuntimeAnimatorController m_Controller;
        public float speed = 1f;

        [NonSerialized] private List<Layer> layers = new List<Layer>();
        [NonSerialized] private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] private Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] private Dictionary<string, int> ints = new Dictionary<string, int>();
        [NonSerialized] private HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; ResetState(); }
        }

        /// <summary>Stable hash of a state, parameter or tag name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") h = (h ^ c) * 16777619;
            return (int)h;
        }

        internal static string LayerName(int layer) { return layer == 0 ? "Base Layer" : "Layer " + layer; }

        public RuntimeAnimatorController.State AddState(string name, float length = 1f, params StateMachineBehaviour[] behaviours)
        {
            return Controller().AddState(name, length, behaviours);
        }

        public void AddTransition(string from, string to, string parameter = null, bool value = true)
        {
            Controller().AddTransition(from, to, parameter, value);
        }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

        /// <summary>normalizedTime negative infinity: restart unless the state is already current.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var state = Controller().Find(stateName, layer) ?? Controller().AddState(Math.Max(layer, 0), stateName, 1f);
            var l = GetLayer(state.layer);
            l.pending = state;
            l.pendingTime = float.IsNegativeInfinity(normalizedTime) ? (l.state == state ? l.time : 0f) : normalizedTime * state.length;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = layerIndex < layers.Count ? layers[layerIndex] : null;
            if (l != null && l.state != null) return new AnimatorStateInfo(l.state);
            var d = m_Controller != null ? m_Controller.Default(layerIndex) : null;
            return d != null ? new AnimatorStateInfo(d) : default(AnimatorStateInfo);
        }

        void OnDisable() { ResetState(); }

        void Update()
        {
            if (!enabled || m_Controller == null) return;
            float dt = Time.deltaTime * speed;
            int count = m_Controller.LayerCount();
            for (int i = 0; i < count; i++)
            {
                var l = GetLayer(i);
                if (l.pending == null && l.state == null) { l.pending = m_Controller.Default(i); l.pendingTime = 0f; }
                if (l.pending != null) { Enter(l, i, l.pending, l.pendingTime); continue; }
                if (l.state == null) continue;
                l.time += dt;
                Call(l.state, i, (b, info) => b.OnStateUpdate(this, info, i));
                foreach (var t in m_Controller.transitions)
                {
                    if (t.from == null ? t.to == l.state.name : t.from != l.state.name) continue;
                    if (!Holds(t, l)) continue;
                    if (t.parameter != null && triggers.Contains(t.parameter)) triggers.Remove(t.parameter);
                    var to = m_Controller.Find(t.to, i);
                    if (to != null) { Enter(l, i, to, 0f); break; }
                }
            }
        }

        private bool Holds(RuntimeAnimatorController.Transition t, Layer l)
        {
            if (t.parameter == null) return l.state.length <= 0f || l.time >= l.state.length;
            if (t.value && triggers.Contains(t.parameter)) return true;
            bool v;
            return bools.TryGetValue(t.parameter, out v) && v == t.value;
        }

        private void Enter(Layer l, int layer, RuntimeAnimatorController.State state, float time)
        {
            var old = l.state;
            l.pending = null;
            if (old != null) Call(old, layer, (b, info) => b.OnStateExit(this, info, layer));
            l.state = state;
            l.time = time;
            Call(state, layer, (b, info) => b.OnStateEnter(this, info, layer));
        }

        private void Call(RuntimeAnimatorController.State state, int layer, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            if (state.behaviours.Count == 0) return;
            var info = new AnimatorStateInfo(state);
            foreach (var b in state.behaviours.ToArray()) call(b, info);
        }

        private Layer GetLayer(int i)
        {
            while (layers.Count <= i) layers.Add(new Layer());
            return layers[i];
        }

        private RuntimeAnimatorController Controller()
        {
            if (m_Controller == null) m_Controller = new RuntimeAnimatorController { name = name };
            return m_Controller;
        }

        private void ResetState()
        {
            layers.Clear();
            bools.Clear();
            floats.Clear();
            ints.Clear();
            triggers.Clear();
        }
    }
}
