// Stand-in for UniRx's frame- and time-based streams and operators. They run on the
// MainThreadDispatcher: frames are counted at its Update, FixedUpdate or end of frame, and times are
// game (scaled) time, Time.time, checked once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<long> EveryUpdate() { return EveryCycle(FrameCountType.Update); }

        public static IObservable<long> EveryFixedUpdate() { return EveryCycle(FrameCountType.FixedUpdate); }

        public static IObservable<long> EveryEndOfFrame() { return EveryCycle(FrameCountType.EndOfFrame); }

        /// <summary>0, 1, 2... once per tick of the frame part, from the next tick on.</summary>
        static IObservable<long> EveryCycle(FrameCountType frameCountType)
        {
            return Create<long>(o =>
            {
                var count = 0L;
                return MainThreadDispatcher.Register(frameCountType, () => { o.OnNext(count++); return true; });
            });
        }

        public static IObservable<bool> EveryApplicationPause() { return MainThreadDispatcher.OnApplicationPauseAsObservable().AsObservable(); }

        public static IObservable<bool> EveryApplicationFocus() { return MainThreadDispatcher.OnApplicationFocusAsObservable().AsObservable(); }

        public static IObservable<Unit> OnceApplicationQuit() { return MainThreadDispatcher.OnApplicationQuitAsObservable().Take(1); }

        /// <summary>0, 1, 2... every period of game time.</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Create<long>(o =>
            {
                var count = 0L;
                return MainThreadDispatcher.SchedulePeriodic(period, () => o.OnNext(count++));
            });
        }

        /// <summary>Shifts every value and the completion by dueTime of game time; errors pass at once.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Create<T>(o =>
            {
                var cancel = new BooleanFlag();
                Action<Action> later = a => MainThreadDispatcher.Schedule(dueTime, () => { if (!cancel.Set) a(); });
                var subscription = source.Subscribe(new AnonymousObserver<T>(x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted)));
                return new CompositeDisposable(cancel, subscription);
            });
        }

        /// <summary>Shifts every value and the completion by frameCount ticks of the frame part (0: at once).</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return Create<T>(o =>
            {
                var cancel = new BooleanFlag();
                Action<Action> later = a =>
                {
                    if (frameCount <= 0) { a(); return; }
                    var left = frameCount;
                    MainThreadDispatcher.Register(frameCountType, () =>
                    {
                        if (cancel.Set) return false;
                        if (--left > 0) return true;
                        a();
                        return false;
                    });
                };
                var subscription = source.Subscribe(new AnonymousObserver<T>(x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted)));
                return new CompositeDisposable(cancel, subscription);
            });
        }

        /// <summary>Emits a value only after dueTime of game time without a newer one; the last one is flushed on completion.</summary>
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return ThrottleCore(source, true, dueTime, 0, FrameCountType.Update);
        }

        /// <summary>Emits a value only after frameCount ticks without a newer one; the last one is flushed on completion.</summary>
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
        {
            return ThrottleCore(source, false, TimeSpan.Zero, frameCount, frameCountType);
        }

        static IObservable<T> ThrottleCore<T>(IObservable<T> source, bool byTime, TimeSpan dueTime, int frameCount, FrameCountType frameCountType)
        {
            return Create<T>(o =>
            {
                var latest = default(T);
                var hasValue = false;
                var id = 0UL;
                var cancel = new BooleanFlag();
                var subscription = source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    latest = x;
                    hasValue = true;
                    var current = ++id;
                    Action fire = () =>
                    {
                        if (cancel.Set || current != id || !hasValue) return;
                        hasValue = false;
                        o.OnNext(latest);
                    };
                    if (byTime)
                    {
                        MainThreadDispatcher.Schedule(dueTime, fire);
                    }
                    else
                    {
                        var left = frameCount;
                        MainThreadDispatcher.Register(frameCountType, () =>
                        {
                            if (cancel.Set || current != id) return false;
                            if (--left > 0) return true;
                            fire();
                            return false;
                        });
                    }
                }, e => { id++; o.OnError(e); }, () =>
                {
                    id++;
                    if (hasValue) { hasValue = false; o.OnNext(latest); }
                    o.OnCompleted();
                }));
                return new CompositeDisposable(cancel, subscription);
            });
        }

        /// <summary>Lists of the values received during each timeSpan of game time (possibly empty).</summary>
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan)
        {
            return Create<IList<T>>(o =>
            {
                var list = new List<T>();
                var timer = MainThreadDispatcher.SchedulePeriodic(timeSpan, () =>
                {
                    var full = list;
                    list = new List<T>();
                    o.OnNext(full);
                });
                var subscription = source.Subscribe(new AnonymousObserver<T>(x => list.Add(x), e => { timer.Dispose(); o.OnError(e); }, () =>
                {
                    timer.Dispose();
                    o.OnNext(list);
                    o.OnCompleted();
                }));
                return new CompositeDisposable(timer, subscription);
            });
        }

        /// <summary>
        /// The selected value at subscription and then whenever it changes, polled every tick of the
        /// frame part; completes when the watched object is a destroyed Unity object.
        /// </summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update) where TSource : class
        {
            return Create<TProperty>(o =>
            {
                var unityObject = source as UnityEngine.Object;
                if (source == null || (unityObject is object && unityObject == null)) { o.OnCompleted(); return Disposable.Empty; }
                var current = propertySelector(source);
                o.OnNext(current);
                return MainThreadDispatcher.Register(frameCountType, () =>
                {
                    if (unityObject is object && unityObject == null) { o.OnCompleted(); return false; }
                    var next = propertySelector(source);
                    if (!EqualityComparer<TProperty>.Default.Equals(current, next))
                    {
                        current = next;
                        o.OnNext(next);
                    }
                    return true;
                });
            });
        }

        /// <summary>A cancellation flag for scheduled steps (they check it instead of being tracked).</summary>
        sealed class BooleanFlag : IDisposable
        {
            public bool Set;
            public void Dispose() { Set = true; }
        }
    }
}
