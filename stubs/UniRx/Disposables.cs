// Stand-in for UniRx's disposables: Disposable (Create, Empty), CompositeDisposable,
// SingleAssignmentDisposable, SerialDisposable, and AddTo (dispose with a GameObject's destruction).
using System;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = new AnonymousDisposable(null);

        /// <summary>Runs the action on the first Dispose only.</summary>
        public static IDisposable Create(Action disposeAction) { return new AnonymousDisposable(disposeAction); }

        sealed class AnonymousDisposable : IDisposable
        {
            Action action;
            public AnonymousDisposable(Action action) { this.action = action; }
            public void Dispose()
            {
                var a = action;
                action = null;
                if (a != null) a();
            }
        }
    }

    /// <summary>A group disposed together; items added after Dispose are disposed at once.</summary>
    public sealed class CompositeDisposable : IDisposable
    {
        List<IDisposable> items = new List<IDisposable>();

        public CompositeDisposable() { }
        public CompositeDisposable(params IDisposable[] disposables) { items.AddRange(disposables); }

        public void Add(IDisposable item)
        {
            if (item == null) return;
            if (items == null) item.Dispose();
            else items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (items == null || !items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        public void Dispose()
        {
            var list = items;
            items = null;
            if (list == null) return;
            foreach (var d in list) if (d != null) d.Dispose();
        }
    }

    /// <summary>Holds one disposable set later; if disposed first, the later one is disposed on arrival.</summary>
    public sealed class SingleAssignmentDisposable : IDisposable
    {
        IDisposable current;
        bool disposed;

        public bool IsDisposed { get { return disposed; } }

        public IDisposable Disposable
        {
            get { return current; }
            set
            {
                if (disposed) { if (value != null) value.Dispose(); return; }
                current = value;
            }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var d = current;
            current = null;
            if (d != null) d.Dispose();
        }
    }

    /// <summary>Holds one disposable at a time; setting a new one disposes the previous.</summary>
    public sealed class SerialDisposable : IDisposable
    {
        IDisposable current;
        bool disposed;

        public IDisposable Disposable
        {
            get { return current; }
            set
            {
                if (disposed) { if (value != null) value.Dispose(); return; }
                var old = current;
                current = value;
                if (old != null) old.Dispose();
            }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var d = current;
            current = null;
            if (d != null) d.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes when the GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            gameObject.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
            return disposable;
        }

        /// <summary>Disposes when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }
}
