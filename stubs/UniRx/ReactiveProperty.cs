// Stand-in for UniRx's reactive properties: IReadOnlyReactiveProperty<T>, ReactiveProperty<T> (with the
// serializable typed variants the game's inspector fields use), ReadOnlyReactiveProperty<T>, and
// ReactiveCollection<T> with its change streams.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<out T> : IObservable<T>
    {
        T Value { get; }
    }

    /// <summary>
    /// A value that publishes its changes: subscribers get the current value at once, then every new
    /// value that differs from the previous one. The value is a serialized field, so cloning a
    /// component (Instantiate) copies it while observers stay with the original.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        [SerializeField]
        T value;

        [NonSerialized]
        Subject<T> publisher;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                if (publisher != null) publisher.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (publisher == null) publisher = new Subject<T>();
            var subscription = publisher.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        /// <summary>Drops the observers without notifying them.</summary>
        public void Dispose()
        {
            if (publisher != null) publisher.Dispose();
            publisher = null;
        }
    }

    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool initialValue) : base(initialValue) { } }
    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int initialValue) : base(initialValue) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float initialValue) : base(initialValue) { } }
    [Serializable] public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty() { } }
    [Serializable] public class Vector2ReactiveProperty : ReactiveProperty<Vector2> { public Vector2ReactiveProperty() { } public Vector2ReactiveProperty(Vector2 initialValue) : base(initialValue) { } }
    [Serializable] public class Vector3ReactiveProperty : ReactiveProperty<Vector3> { public Vector3ReactiveProperty() { } public Vector3ReactiveProperty(Vector3 initialValue) : base(initialValue) { } }
    [Serializable] public class QuaternionReactiveProperty : ReactiveProperty<Quaternion> { public QuaternionReactiveProperty() { } public QuaternionReactiveProperty(Quaternion initialValue) : base(initialValue) { } }

    /// <summary>
    /// The latest value of a source stream, subscribed at construction. Subscribers get the current
    /// value at once (if there is one), then every value the source publishes; after the source ends
    /// they get the last value and the end.
    /// </summary>
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        T value;
        bool hasValue;
        bool ended;
        readonly Subject<T> publisher = new Subject<T>();
        IDisposable sourceConnection;

        public ReadOnlyReactiveProperty(IObservable<T> source)
        {
            Connect(source);
        }

        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue)
        {
            value = initialValue;
            hasValue = true;
            Connect(source);
        }

        void Connect(IObservable<T> source)
        {
            var connection = new SingleAssignmentDisposable();
            sourceConnection = connection;
            connection.Disposable = source.Subscribe(new AnonymousObserver<T>(x =>
            {
                value = x;
                hasValue = true;
                publisher.OnNext(x);
            }, e => { ended = true; publisher.OnError(e); }, () => { ended = true; publisher.OnCompleted(); }));
        }

        public T Value { get { return value; } }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (ended)
            {
                if (hasValue) observer.OnNext(value);
                return publisher.Subscribe(observer);
            }
            var subscription = publisher.Subscribe(observer);
            if (hasValue) observer.OnNext(value);
            return subscription;
        }

        /// <summary>Stops listening to the source and drops the observers without notifying them.</summary>
        public void Dispose()
        {
            sourceConnection.Dispose();
            publisher.Dispose();
        }
    }

    public struct CollectionMoveEvent<T>
    {
    }

    public struct CollectionReplaceEvent<T>
    {
    }

    /// <summary>A list that publishes count changes (add, remove, clear) and replacements (nothing here moves items).</summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>, IDisposable
    {
        [NonSerialized] Subject<int> countChanged;
        [NonSerialized] Subject<CollectionMoveEvent<T>> collectionMove;
        [NonSerialized] Subject<CollectionReplaceEvent<T>> collectionReplace;

        public ReactiveCollection() { }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (countChanged != null) countChanged.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            if (countChanged != null) countChanged.OnNext(Count);
        }

        protected override void ClearItems()
        {
            var before = Count;
            base.ClearItems();
            if (before > 0 && countChanged != null) countChanged.OnNext(Count);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            if (collectionReplace != null) collectionReplace.OnNext(new CollectionReplaceEvent<T>());
        }

        public IObservable<int> ObserveCountChanged() { return countChanged ?? (countChanged = new Subject<int>()); }
        public IObservable<CollectionMoveEvent<T>> ObserveMove() { return collectionMove ?? (collectionMove = new Subject<CollectionMoveEvent<T>>()); }
        public IObservable<CollectionReplaceEvent<T>> ObserveReplace() { return collectionReplace ?? (collectionReplace = new Subject<CollectionReplaceEvent<T>>()); }

        public void Dispose()
        {
            if (countChanged != null) countChanged.OnCompleted();
            if (collectionMove != null) collectionMove.OnCompleted();
            if (collectionReplace != null) collectionReplace.OnCompleted();
        }
    }
}
