// Stand-in for UniRx's Subject<T>: a hot observable that forwards OnNext/OnError/OnCompleted to its
// current observers; late subscribers of an ended subject get the end message at once.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        IObserver<T>[] observers = new IObserver<T>[0];
        bool stopped;
        Exception error;

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers) o.OnNext(value);
        }

        public void OnError(Exception e)
        {
            if (stopped) return;
            stopped = true;
            error = e;
            var current = observers;
            observers = new IObserver<T>[0];
            foreach (var o in current) o.OnError(e);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            var current = observers;
            observers = new IObserver<T>[0];
            foreach (var o in current) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                if (error != null) observer.OnError(error);
                else observer.OnCompleted();
                return Disposable.Empty;
            }
            var list = new List<IObserver<T>>(observers);
            list.Add(observer);
            observers = list.ToArray();
            return Disposable.Create(() =>
            {
                var remaining = new List<IObserver<T>>(observers);
                remaining.Remove(observer);
                observers = remaining.ToArray();
            });
        }

        /// <summary>Drops every observer without notifying them.</summary>
        public void Dispose()
        {
            // After Dispose this stub ignores OnNext and completes any new subscriber at once;
            // UniRx's Subject instead throws ObjectDisposedException from these calls once
            // disposed.
            stopped = true;
            observers = new IObserver<T>[0];
        }
    }
}
