// Stand-in for UniRx's MainThreadDispatcher: the hidden MonoBehaviour (created on demand, kept across
// scene loads) whose Update, FixedUpdate and end of frame drive the frame- and time-based streams, and
// which relays the application pause/focus/quit messages. Destroying it silently ends everything that
// ran on it, as the game expects when it resets the dispatcher on a scene change.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;

        /// <summary>A step run once per tick of its frame part until it returns false or is disposed.</summary>
        sealed class Work : IDisposable
        {
            public Func<bool> step;
            public int frame;
            public bool removed;
            public void Dispose() { removed = true; }
        }

        [NonSerialized] readonly List<Work>[] works = { new List<Work>(), new List<Work>(), new List<Work>() };
        [NonSerialized] Subject<bool> onApplicationPause;
        [NonSerialized] Subject<bool> onApplicationFocus;
        [NonSerialized] Subject<Unit> onApplicationQuit;

        public static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    instance = go.AddComponent<MainThreadDispatcher>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        /// <summary>
        /// Runs step on every tick of the given frame part, starting with the next one (an Update step
        /// registered during an Update runs from the next frame; an end-of-frame step registered before
        /// the end of the frame runs at the end of this frame), until it returns false or the returned
        /// handle is disposed. Errors end the step and are logged, like a failing coroutine.
        /// </summary>
        public static IDisposable Register(FrameCountType type, Func<bool> step)
        {
            var work = new Work { step = step, frame = Time.frameCount };
            Instance.works[(int)type].Add(work);
            return work;
        }

        /// <summary>Runs action once after the given scaled (game) time has passed.</summary>
        public static IDisposable Schedule(TimeSpan dueTime, Action action)
        {
            var due = Time.time + (float)dueTime.TotalSeconds;
            return Register(FrameCountType.Update, () =>
            {
                if (Time.time < due) return true;
                action();
                return false;
            });
        }

        /// <summary>Runs action every period of scaled time (at most once a frame).</summary>
        public static IDisposable SchedulePeriodic(TimeSpan period, Action action)
        {
            var seconds = (float)period.TotalSeconds;
            var due = Time.time + seconds;
            return Register(FrameCountType.Update, () =>
            {
                if (Time.time >= due)
                {
                    due += seconds;
                    action();
                }
                return true;
            });
        }

        public static IObservable<bool> OnApplicationPauseAsObservable() { var d = Instance; return d.onApplicationPause ?? (d.onApplicationPause = new Subject<bool>()); }
        public static IObservable<bool> OnApplicationFocusAsObservable() { var d = Instance; return d.onApplicationFocus ?? (d.onApplicationFocus = new Subject<bool>()); }
        public static IObservable<Unit> OnApplicationQuitAsObservable() { var d = Instance; return d.onApplicationQuit ?? (d.onApplicationQuit = new Subject<Unit>()); }

        void Awake()
        {
            if (instance == null) instance = this;
            StartCoroutine(EndOfFrameLoop());
        }

        IEnumerator EndOfFrameLoop()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                Tick(FrameCountType.EndOfFrame);
            }
        }

        void Update() { Tick(FrameCountType.Update); }

        void FixedUpdate() { Tick(FrameCountType.FixedUpdate); }

        void Tick(FrameCountType type)
        {
            var list = works[(int)type];
            if (list.Count == 0) return;
            var frame = Time.frameCount;
            foreach (var work in list.ToArray())
            {
                if (work.removed || (type == FrameCountType.Update && work.frame == frame)) continue;
                try
                {
                    if (!work.step()) work.removed = true;
                }
                catch (Exception e)
                {
                    work.removed = true;
                    Debug.LogException(e);
                }
            }
            list.RemoveAll(w => w.removed);
        }

        void OnApplicationPause(bool pause) { if (onApplicationPause != null) onApplicationPause.OnNext(pause); }

        void OnApplicationFocus(bool focus) { if (onApplicationFocus != null) onApplicationFocus.OnNext(focus); }

        void OnApplicationQuit()
        {
            if (onApplicationQuit == null) return;
            onApplicationQuit.OnNext(Unit.Default);
            onApplicationQuit.OnCompleted();
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
            foreach (var list in works)
            {
                foreach (var work in list) work.removed = true;
                list.Clear();
            }
        }
    }
}
