// Stand-in for UniRx's basic types: Unit, FrameCountType, the Tuple factories (returning System.Tuple),
// and the observer/observable plumbing the operators are built on (System.IObservable/IObserver).
using System;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    /// <summary>The "no value" value of streams that only signal.</summary>
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default { get { return default(Unit); } }
        public bool Equals(Unit other) { return true; }
        public override bool Equals(object obj) { return obj is Unit; }
        public override int GetHashCode() { return 0; }
        public override string ToString() { return "()"; }
        public static bool operator ==(Unit a, Unit b) { return true; }
        public static bool operator !=(Unit a, Unit b) { return false; }
    }

    /// <summary>Which part of the frame a frame-based operator counts.</summary>
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame,
    }

    /// <summary>UniRx.Tuple.Create: builds System.Tuple values (reference types with Item1..).</summary>
    public static class Tuple
    {
        public static System.Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2) { return System.Tuple.Create(item1, item2); }
    }

    /// <summary>Observer from delegates; ignores calls after the first OnError/OnCompleted.</summary>
    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        bool stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) { if (!stopped) onNext(value); }
        public void OnError(Exception error) { if (stopped) return; stopped = true; onError(error); }
        public void OnCompleted() { if (stopped) return; stopped = true; onCompleted(); }

        /// <summary>Stops delivery (the subscription was disposed).</summary>
        public void Stop() { stopped = true; }

        /// <summary>Default error handler of Subscribe without onError: the error is thrown.</summary>
        public static void Throw(Exception e) { ExceptionDispatchInfo.Capture(e).Throw(); }
    }

    /// <summary>
    /// Observable from a subscribe function. The observer handed to the function drops calls after a
    /// terminal message and after the subscription is disposed, and a terminal message disposes the
    /// subscription (so upstream is released as soon as the stream ends).
    /// </summary>
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var subscription = new SingleAssignmentDisposable();
            var safe = new AutoDetachObserver(observer, subscription);
            subscription.Disposable = subscribe(safe) ?? Disposable.Empty;
            return subscription;
        }

        sealed class AutoDetachObserver : IObserver<T>
        {
            readonly IObserver<T> observer;
            readonly SingleAssignmentDisposable subscription;
            bool stopped;

            public AutoDetachObserver(IObserver<T> observer, SingleAssignmentDisposable subscription)
            {
                this.observer = observer;
                this.subscription = subscription;
            }

            public void OnNext(T value)
            {
                if (!stopped && !subscription.IsDisposed) observer.OnNext(value);
            }

            public void OnError(Exception error)
            {
                if (stopped || subscription.IsDisposed) return;
                stopped = true;
                try { observer.OnError(error); } finally { subscription.Dispose(); }
            }

            public void OnCompleted()
            {
                if (stopped || subscription.IsDisposed) return;
                stopped = true;
                try { observer.OnCompleted(); } finally { subscription.Dispose(); }
            }
        }
    }
}

/// <summary>
/// Global-namespace Tuple.Create, so a bare <c>Tuple.Create(..)</c> in files importing both System and
/// UniRx resolves here (global types are found before imported ones) while <c>Tuple&lt;..&gt;</c> stays
/// System.Tuple.
/// </summary>
public static class Tuple
{
    public static System.Tuple<T1> Create<T1>(T1 item1) { return System.Tuple.Create(item1); }
    public static System.Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2) { return System.Tuple.Create(item1, item2); }
    public static System.Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 item1, T2 item2, T3 item3) { return System.Tuple.Create(item1, item2, item3); }
}
