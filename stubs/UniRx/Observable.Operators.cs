// Stand-in for UniRx's single-source operators: Select, Where, Do, Take/Skip (and While/Until),
// DistinctUntilChanged, Buffer(count, skip), Catch, Finally, First/FirstOrDefault/LastOrDefault.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<TResult> Select<TSource, TResult>(this IObservable<TSource> source, Func<TSource, TResult> selector)
        {
            // A selector that throws here propagates out of OnNext to the source, unlike UniRx,
            // which catches it and sends it to the subscriber's OnError.
            return Create<TResult>(o => source.Subscribe(new AnonymousObserver<TSource>(x => o.OnNext(selector(x)), o.OnError, o.OnCompleted)));
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnError, o.OnCompleted)));
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(x => { onNext(x); o.OnNext(x); }, o.OnError, o.OnCompleted)));
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            if (count <= 0) return Empty<T>();
            return Create<T>(o =>
            {
                var left = count;
                return source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    if (left <= 0) return;
                    left--;
                    o.OnNext(x);
                    if (left == 0) o.OnCompleted();
                }, o.OnError, o.OnCompleted));
            });
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(x =>
            {
                if (predicate(x)) o.OnNext(x);
                else o.OnCompleted();
            }, o.OnError, o.OnCompleted)));
        }

        /// <summary>Completes at the first value of other.</summary>
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
        {
            return Create<T>(o =>
            {
                var d = new CompositeDisposable();
                d.Add(other.Subscribe(new AnonymousObserver<TOther>(_ => o.OnCompleted(), o.OnError, () => { })));
                d.Add(source.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, o.OnCompleted)));
                return d;
            });
        }

        /// <summary>
        /// A negative count is not rejected in this stub and lets every value through, unlike
        /// UniRx, which throws ArgumentOutOfRangeException.
        /// </summary>
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
        {
            return Create<T>(o =>
            {
                var left = count;
                return source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    if (left > 0) left--;
                    else o.OnNext(x);
                }, o.OnError, o.OnCompleted));
            });
        }

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Create<T>(o =>
            {
                var skipping = true;
                return source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    if (skipping && predicate(x)) return;
                    skipping = false;
                    o.OnNext(x);
                }, o.OnError, o.OnCompleted));
            });
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return source.DistinctUntilChanged(x => x);
        }

        /// <summary>Drops values whose key equals the previous value's key.</summary>
        public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector)
        {
            return Create<T>(o =>
            {
                var hasPrevious = false;
                var previous = default(TKey);
                return source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    var key = keySelector(x);
                    if (hasPrevious && EqualityComparer<TKey>.Default.Equals(previous, key)) return;
                    hasPrevious = true;
                    previous = key;
                    o.OnNext(x);
                }, o.OnError, o.OnCompleted));
            });
        }

        /// <summary>
        /// Lists of count values, a new list starting every skip values (Buffer(2, 1) gives each value
        /// with its predecessor). On completion the unfinished lists are emitted too.
        /// </summary>
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count, int skip)
        {
            // Count and skip are not checked when Buffer is called in this stub, unlike UniRx,
            // which throws ArgumentOutOfRangeException for either being zero or less. Here a skip
            // of zero fails only at the first value, and a count of zero never fills a list, so
            // lists come out only on completion.
            return Create<IList<T>>(o =>
            {
                var buffers = new List<List<T>>();
                var index = 0;
                return source.Subscribe(new AnonymousObserver<T>(x =>
                {
                    if (index++ % skip == 0) buffers.Add(new List<T>(count));
                    foreach (var b in buffers) b.Add(x);
                    if (buffers.Count > 0 && buffers[0].Count == count)
                    {
                        var full = buffers[0];
                        buffers.RemoveAt(0);
                        o.OnNext(full);
                    }
                }, o.OnError, () =>
                {
                    foreach (var b in buffers) if (b.Count > 0) o.OnNext(b);
                    o.OnCompleted();
                }));
            });
        }

        /// <summary>On an error of type TException, continues with the handler's stream.</summary>
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception
        {
            return Create<T>(o =>
            {
                var serial = new SerialDisposable();
                var first = new SingleAssignmentDisposable();
                serial.Disposable = first;
                first.Disposable = source.Subscribe(new AnonymousObserver<T>(o.OnNext, e =>
                {
                    var handled = e as TException;
                    if (handled == null) { o.OnError(e); return; }
                    var next = new SingleAssignmentDisposable();
                    serial.Disposable = next;
                    next.Disposable = errorHandler(handled).Subscribe(o);
                }, o.OnCompleted));
                return serial;
            });
        }

        /// <summary>Runs the action once when the stream ends, fails or is disposed.</summary>
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
        {
            return Create<T>(o =>
            {
                var called = false;
                Action once = () => { if (called) return; called = true; finallyAction(); };
                IDisposable subscription;
                try
                {
                    subscription = source.Subscribe(new AnonymousObserver<T>(o.OnNext,
                        e => { try { o.OnError(e); } finally { once(); } },
                        () => { try { o.OnCompleted(); } finally { once(); } }));
                }
                catch
                {
                    once();
                    throw;
                }
                return Disposable.Create(() => { try { subscription.Dispose(); } finally { once(); } });
            });
        }

        /// <summary>The first value; an error if the stream ends empty.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(x => { o.OnNext(x); o.OnCompleted(); }, o.OnError,
                () => o.OnError(new InvalidOperationException("sequence is empty")))));
        }

        /// <summary>The first value, or default if the stream ends empty.</summary>
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
        {
            return Create<T>(o => source.Subscribe(new AnonymousObserver<T>(x => { o.OnNext(x); o.OnCompleted(); }, o.OnError,
                () => { o.OnNext(default(T)); o.OnCompleted(); })));
        }

        /// <summary>The last value (or default) once the stream ends.</summary>
        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source)
        {
            return Create<T>(o =>
            {
                var last = default(T);
                return source.Subscribe(new AnonymousObserver<T>(x => last = x, o.OnError, () => { o.OnNext(last); o.OnCompleted(); }));
            });
        }
    }
}
