// Stand-in for UniRx's Observable: factories, the combining operators and Subscribe, on
// System.IObservable<T>. Everything runs synchronously on the caller's thread; the frame- and
// time-based parts are in Observable.Time.cs.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public static partial class Observable
    {
        // ---- factories ----

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
        {
            return new AnonymousObservable<T>(subscribe);
        }

        public static IObservable<T> Return<T>(T value)
        {
            return Create<T>(o => { o.OnNext(value); o.OnCompleted(); return Disposable.Empty; });
        }

        public static IObservable<T> Empty<T>()
        {
            return Create<T>(o => { o.OnCompleted(); return Disposable.Empty; });
        }

        public static IObservable<T> Throw<T>(Exception error)
        {
            return Create<T>(o => { o.OnError(error); return Disposable.Empty; });
        }

        /// <summary>Calls the factory anew for each subscriber.</summary>
        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory)
        {
            // A factory that throws here makes Subscribe itself throw, unlike UniRx, whose Defer
            // catches that exception and passes it to the observer's OnError.
            return Create<T>(o => observableFactory().Subscribe(o));
        }

        /// <summary>Emits the items one by one at subscription, then completes.</summary>
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return Create<T>(o =>
            {
                var cancel = new SingleAssignmentDisposable();
                foreach (var x in source)
                {
                    if (cancel.IsDisposed) return cancel;
                    o.OnNext(x);
                }
                o.OnCompleted();
                return cancel;
            });
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Create<T>(o => source.Subscribe(o));
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return source.Select(_ => Unit.Default);
        }

        // ---- combining ----

        public static IObservable<T> Merge<T>(this IObservable<T> first, IObservable<T> second)
        {
            return Merge(new[] { first, second });
        }

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return Merge((IEnumerable<IObservable<T>>)sources);
        }

        /// <summary>All values of all sources as they come; completes when every source has completed.</summary>
        public static IObservable<T> Merge<T>(this IEnumerable<IObservable<T>> sources)
        {
            return sources.ToObservable().SelectMany(x => x);
        }

        public static IObservable<T> Concat<T>(this IObservable<T> first, IObservable<T> second)
        {
            return Concat(new[] { first, second });
        }

        public static IObservable<T> Concat<T>(params IObservable<T>[] sources)
        {
            return Concat((IEnumerable<IObservable<T>>)sources);
        }

        /// <summary>Each source in turn, the next one subscribed when the previous completes.</summary>
        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources)
        {
            return Create<T>(o =>
            {
                var e = sources.GetEnumerator();
                var serial = new SerialDisposable();
                var disposed = false;
                var running = false;
                var pending = false;
                Action next = null;
                next = () =>
                {
                    // A source completing synchronously would recurse; loop instead.
                    if (running) { pending = true; return; }
                    running = true;
                    do
                    {
                        pending = false;
                        if (disposed) break;
                        if (!e.MoveNext()) { o.OnCompleted(); break; }
                        var inner = new SingleAssignmentDisposable();
                        serial.Disposable = inner;
                        inner.Disposable = e.Current.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, () => next()));
                    } while (pending);
                    running = false;
                };
                next();
                return Disposable.Create(() => { disposed = true; serial.Dispose(); e.Dispose(); });
            });
        }

        /// <summary>Emits selector(latest left, latest right) on every value once both have one.</summary>
        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return Create<TResult>(o =>
            {
                TLeft l = default(TLeft);
                TRight r = default(TRight);
                bool hasL = false, hasR = false, doneL = false, doneR = false;
                var d = new CompositeDisposable();
                d.Add(left.Subscribe(new AnonymousObserver<TLeft>(x =>
                {
                    l = x; hasL = true;
                    if (hasR) o.OnNext(selector(l, r));
                }, o.OnError, () =>
                {
                    doneL = true;
                    if (doneR || !hasL) o.OnCompleted();
                })));
                d.Add(right.Subscribe(new AnonymousObserver<TRight>(x =>
                {
                    r = x; hasR = true;
                    if (hasL) o.OnNext(selector(l, r));
                }, o.OnError, () =>
                {
                    doneR = true;
                    if (doneL || !hasR) o.OnCompleted();
                })));
                return d;
            });
        }

        public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources)
        {
            return CombineLatest((IEnumerable<IObservable<T>>)sources);
        }

        /// <summary>Emits the list of every source's latest value on every value once all have one.</summary>
        public static IObservable<IList<T>> CombineLatest<T>(this IEnumerable<IObservable<T>> sources)
        {
            return Create<IList<T>>(o =>
            {
                var list = new List<IObservable<T>>(sources);
                var n = list.Count;
                if (n == 0) { o.OnCompleted(); return Disposable.Empty; }
                var values = new T[n];
                var has = new bool[n];
                var done = new bool[n];
                int hasCount = 0, doneCount = 0;
                var d = new CompositeDisposable();
                for (var i = 0; i < n; i++)
                {
                    var index = i;
                    d.Add(list[i].Subscribe(new AnonymousObserver<T>(x =>
                    {
                        values[index] = x;
                        if (!has[index]) { has[index] = true; hasCount++; }
                        if (hasCount == n) o.OnNext(new List<T>(values));
                    }, o.OnError, () =>
                    {
                        if (!done[index]) { done[index] = true; doneCount++; }
                        if (doneCount == n || !has[index]) o.OnCompleted();
                    })));
                }
                return d;
            });
        }

        /// <summary>Pairs the n-th values of both sources; completes when one side has ended and has nothing queued.</summary>
        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return Create<TResult>(o =>
            {
                var ql = new Queue<TLeft>();
                var qr = new Queue<TRight>();
                bool doneL = false, doneR = false;
                Action drain = () =>
                {
                    while (ql.Count > 0 && qr.Count > 0) o.OnNext(selector(ql.Dequeue(), qr.Dequeue()));
                    if ((doneL && ql.Count == 0) || (doneR && qr.Count == 0)) o.OnCompleted();
                };
                var d = new CompositeDisposable();
                d.Add(left.Subscribe(new AnonymousObserver<TLeft>(x => { ql.Enqueue(x); drain(); }, o.OnError, () => { doneL = true; drain(); })));
                d.Add(right.Subscribe(new AnonymousObserver<TRight>(x => { qr.Enqueue(x); drain(); }, o.OnError, () => { doneR = true; drain(); })));
                return d;
            });
        }

        /// <summary>Follows the latest inner stream; completes when the outer and the current inner have completed.</summary>
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources)
        {
            return Create<T>(o =>
            {
                var inner = new SerialDisposable();
                ulong latest = 0;
                bool outerDone = false, innerDone = true;
                var outer = sources.Subscribe(new AnonymousObserver<IObservable<T>>(x =>
                {
                    var id = ++latest;
                    innerDone = false;
                    var s = new SingleAssignmentDisposable();
                    inner.Disposable = s;
                    s.Disposable = x.Subscribe(new AnonymousObserver<T>(
                        v => { if (id == latest) o.OnNext(v); },
                        e => { if (id == latest) o.OnError(e); },
                        () =>
                        {
                            if (id != latest) return;
                            innerDone = true;
                            if (outerDone) o.OnCompleted();
                        }));
                }, o.OnError, () =>
                {
                    outerDone = true;
                    if (innerDone) o.OnCompleted();
                }));
                return new CompositeDisposable(outer, inner);
            });
        }

        /// <summary>Merges the stream selected for each value; completes when the source and every inner have completed.</summary>
        public static IObservable<TResult> SelectMany<TSource, TResult>(this IObservable<TSource> source, Func<TSource, IObservable<TResult>> selector)
        {
            return Create<TResult>(o =>
            {
                var d = new CompositeDisposable();
                var active = 1;
                Action done = () => { if (--active == 0) o.OnCompleted(); };
                d.Add(source.Subscribe(new AnonymousObserver<TSource>(x =>
                {
                    active++;
                    var inner = new SingleAssignmentDisposable();
                    d.Add(inner);
                    inner.Disposable = selector(x).Subscribe(new AnonymousObserver<TResult>(o.OnNext, o.OnError, () =>
                    {
                        d.Remove(inner);
                        done();
                    }));
                }, o.OnError, done)));
                return d;
            });
        }

        public static IObservable<TResult> SelectMany<TSource, TResult>(this IObservable<TSource> source, Func<TSource, IEnumerable<TResult>> selector)
        {
            return Create<TResult>(o => source.Subscribe(new AnonymousObserver<TSource>(x =>
            {
                foreach (var y in selector(x)) o.OnNext(y);
            }, o.OnError, o.OnCompleted)));
        }

        // ---- sharing ----

        /// <summary>A hot stream over one shared subscription to the source, made by Connect.</summary>
        public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
        {
            return new ConnectableObservable<T>(source);
        }

        /// <summary>Connects on the first subscriber and disconnects after the last one leaves.</summary>
        public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
        {
            var count = 0;
            IDisposable connection = null;
            return Create<T>(o =>
            {
                var subscription = source.Subscribe(o);
                if (++count == 1) connection = source.Connect();
                return Disposable.Create(() =>
                {
                    subscription.Dispose();
                    if (--count == 0) connection.Dispose();
                });
            });
        }

        sealed class ConnectableObservable<T> : IConnectableObservable<T>
        {
            readonly IObservable<T> source;
            readonly Subject<T> subject = new Subject<T>();
            IDisposable connection;

            public ConnectableObservable(IObservable<T> source) { this.source = source; }

            public IDisposable Connect()
            {
                if (connection == null)
                {
                    var s = new SingleAssignmentDisposable();
                    connection = Disposable.Create(() => { s.Dispose(); connection = null; });
                    s.Disposable = source.Subscribe(subject);
                }
                return connection;
            }

            public IDisposable Subscribe(IObserver<T> observer) { return subject.Subscribe(observer); }
        }

        // ---- reactive properties ----

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
        {
            // The property made here republishes every value the source sends, repeats included,
            // unlike UniRx, whose ReadOnlyReactiveProperty by default skips a value equal to the
            // current one.
            return new ReadOnlyReactiveProperty<T>(source);
        }

        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue)
        {
            return new ReadOnlyReactiveProperty<T>(source, initialValue);
        }

        // ---- subscribing ----

        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return Subscribe(source, _ => { }, AnonymousObserver<T>.Throw, () => { });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Subscribe(source, onNext, AnonymousObserver<T>.Throw, () => { });
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return Subscribe(source, onNext, AnonymousObserver<T>.Throw, onCompleted);
        }

        /// <summary>Disposing the result stops delivery at once, then releases the source.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            var observer = new AnonymousObserver<T>(onNext, onError, onCompleted);
            var subscription = source.Subscribe(observer);
            return Disposable.Create(() => { observer.Stop(); subscription.Dispose(); });
        }
    }

    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }
}
