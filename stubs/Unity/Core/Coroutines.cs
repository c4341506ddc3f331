// Stand-in for Unity's coroutine types: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, CustomYieldInstruction and AsyncOperation. The scheduling is in Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();   // nested IEnumerators run inside
        internal object m_Wait;
        internal int m_YieldFrame, m_FixedMark;
        internal float m_Until;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator root) { m_Owner = owner; m_Stack.Add(root); }
    }

    /// <summary>Waits in scaled time (Time.timeScale).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Yielding one runs it like a nested IEnumerator: it waits frame by frame while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>A background operation; scene loads finish on a later frame (see Engine), others may be done at once.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal int m_StartFrame = Time.frameCount;

        public AsyncOperation() { }
        internal AsyncOperation(bool done) { m_IsDone = done; }

        public bool isDone => m_IsDone;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_IsDone = true;
            completed?.Invoke(this);
        }
    }
}
