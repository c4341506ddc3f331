/*
 * Records live observable pipelines for leak hunting. When ENABLED is set, Track registers an
 * entry holding an id, the loaded level name and the caller's stack trace, and a subscription
 * removes it on completion, error or disposal. Sample returns a snapshot of the entries still
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UniRx;
using UnityEngine;

public static class LeakTrackingRx {
  private const bool LEAK_TRACKING_ENABLED_DEFAULT = false;
  public static bool ENABLED = LEAK_TRACKING_ENABLED_DEFAULT;

  public struct ObservableTrackingData {
    public readonly long id;
    public readonly string levelName;
    public readonly StackTrace stackTrace;

    public ObservableTrackingData(long id) {
      this.id = id;
      this.levelName = Application.loadedLevelName;
      this.stackTrace = new StackTrace(2); // skip this ctor and wrapping method.
    }
  }

  private static readonly object LOCK = new object();
  private static readonly IDictionary<long, ObservableTrackingData> DICT = new Dictionary<long, ObservableTrackingData>();
  private static long COUNTER = 0L;

  public static IList<ObservableTrackingData> Sample() {
    lock(LOCK) {
      // 内部で生成したインスタンスをcopyしてから返しているので、スレッド的にはsafeです。
      return DICT.Values.ToList();
    }
  }

  public static IObservable<T> Track<T>(this IObservable<T> source) {
    // ENABLED is read only when Track is called, so pipelines built while it is off are never
    // recorded.
    if(!ENABLED) return source;

    long id;
    // The entry is registered here, before any subscription, and all subscriptions share one id.
    // The first subscription to end removes it, and a repeated Remove of the same id does nothing.
    lock(LOCK) {
      id = ++COUNTER;
      DICT[id] = new ObservableTrackingData(id);
    }
    return Observable.Create<T>(o => {
      IDisposable finallyOnce = Disposable.Create(() => { lock (LOCK) { DICT.Remove(id); } });
      var subscription = source.Subscribe(
        o.OnNext,
        ex => { try { o.OnError(ex); } finally { finallyOnce.Dispose(); } },
        () => { try { o.OnCompleted(); } finally { finallyOnce.Dispose(); } });
      return new CompositeDisposable(subscription, finallyOnce);
    });
  }
}
