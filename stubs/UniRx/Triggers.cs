// Stand-in for UniRx.Triggers: small components added to a GameObject on demand that turn Unity
// messages and pointer events into streams, and the extension methods that add them. Their state is
// [NonSerialized] so a cloned GameObject gets fresh streams.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>Base of the trigger components: completes their streams when the object is destroyed.</summary>
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        /// <summary>
        /// UniRx's trigger base also offers Awake and Start streams; this stub keeps only the
        /// destroy stream.
        /// </summary>
        [NonSerialized] bool calledDestroy;
        [NonSerialized] Subject<Unit> onDestroy;

        /// <summary>Emits once and completes when the object is destroyed (at once if it already was).</summary>
        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ?? (onDestroy = new Subject<Unit>());
        }

        protected void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            if (onDestroy != null)
            {
                onDestroy.OnNext(Unit.Default);
                onDestroy.OnCompleted();
            }
            RaiseOnCompletedOnDestroy();
        }

        protected abstract void RaiseOnCompletedOnDestroy();
    }

    /// <summary>OnDestroy; AddTo uses it.</summary>
    public class ObservableDestroyTrigger : ObservableTriggerBase
    {
        protected override void RaiseOnCompletedOnDestroy() { }
    }

    /// <summary>OnEnable and OnDisable of the GameObject (only those after the first subscription).</summary>
    public class ObservableEnableTrigger : ObservableTriggerBase
    {
        [NonSerialized] Subject<Unit> onEnable, onDisable;

        void OnEnable() { if (onEnable != null) onEnable.OnNext(Unit.Default); }
        void OnDisable() { if (onDisable != null) onDisable.OnNext(Unit.Default); }

        public IObservable<Unit> OnEnableAsObservable() { return onEnable ?? (onEnable = new Subject<Unit>()); }
        public IObservable<Unit> OnDisableAsObservable() { return onDisable ?? (onDisable = new Subject<Unit>()); }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onEnable != null) onEnable.OnCompleted();
            if (onDisable != null) onDisable.OnCompleted();
        }
    }

    /// <summary>OnTransformParentChanged, OnTransformChildrenChanged and OnRectTransformDimensionsChange.</summary>
    public class ObservableTransformChangedTrigger : ObservableTriggerBase
    {
        /// <summary>
        /// UniRx also has a before-parent-changed stream here and serves rect transform dimension
        /// changes from a separate rect-transform trigger; in this stub all three streams share
        /// this one component.
        /// </summary>
        [NonSerialized] Subject<Unit> parentChanged, childrenChanged, dimensionsChanged;

        void OnTransformParentChanged() { if (parentChanged != null) parentChanged.OnNext(Unit.Default); }
        void OnTransformChildrenChanged() { if (childrenChanged != null) childrenChanged.OnNext(Unit.Default); }
        void OnRectTransformDimensionsChange() { if (dimensionsChanged != null) dimensionsChanged.OnNext(Unit.Default); }

        public IObservable<Unit> OnTransformParentChangedAsObservable() { return parentChanged ?? (parentChanged = new Subject<Unit>()); }
        public IObservable<Unit> OnTransformChildrenChangedAsObservable() { return childrenChanged ?? (childrenChanged = new Subject<Unit>()); }
        public IObservable<Unit> OnRectTransformDimensionsChangeAsObservable() { return dimensionsChanged ?? (dimensionsChanged = new Subject<Unit>()); }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (parentChanged != null) parentChanged.OnCompleted();
            if (childrenChanged != null) childrenChanged.OnCompleted();
            if (dimensionsChanged != null) dimensionsChanged.OnCompleted();
        }
    }

    /// <summary>OnCollisionEnter.</summary>
    public class ObservableCollisionTrigger : ObservableTriggerBase
    {
        /// <summary>
        /// Only collision enter is bridged; UniRx's collision trigger also has stay and exit
        /// streams.
        /// </summary>
        [NonSerialized] Subject<Collision> onCollisionEnter;

        void OnCollisionEnter(Collision collision) { if (onCollisionEnter != null) onCollisionEnter.OnNext(collision); }

        public IObservable<Collision> OnCollisionEnterAsObservable() { return onCollisionEnter ?? (onCollisionEnter = new Subject<Collision>()); }

        protected override void RaiseOnCompletedOnDestroy() { if (onCollisionEnter != null) onCollisionEnter.OnCompleted(); }
    }

    /// <summary>Pointer down, up and click from the EventSystem.</summary>
    public class ObservablePointerTrigger : ObservableTriggerBase, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// UniRx adds a separate trigger component for each of pointer down, up and click; here one
        /// component implements all three handlers, so asking for any one stream also makes this
        /// object a handler of the other two events for the EventSystem.
        /// </summary>
        [NonSerialized] Subject<PointerEventData> onDown, onUp, onClick;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { if (onDown != null) onDown.OnNext(eventData); }
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { if (onUp != null) onUp.OnNext(eventData); }
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData) { if (onClick != null) onClick.OnNext(eventData); }

        public IObservable<PointerEventData> OnPointerDownAsObservable() { return onDown ?? (onDown = new Subject<PointerEventData>()); }
        public IObservable<PointerEventData> OnPointerUpAsObservable() { return onUp ?? (onUp = new Subject<PointerEventData>()); }
        public IObservable<PointerEventData> OnPointerClickAsObservable() { return onClick ?? (onClick = new Subject<PointerEventData>()); }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onDown != null) onDown.OnCompleted();
            if (onUp != null) onUp.OnCompleted();
            if (onClick != null) onClick.OnCompleted();
        }
    }

    /// <summary>Drag begin and end from the EventSystem.</summary>
    public class ObservableDragTrigger : ObservableTriggerBase, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// As with pointer events, UniRx splits begin and end drag into separate trigger
        /// components; here one component implements both handlers.
        /// </summary>
        [NonSerialized] Subject<PointerEventData> onBegin, onEnd;

        void IBeginDragHandler.OnBeginDrag(PointerEventData eventData) { if (onBegin != null) onBegin.OnNext(eventData); }
        void IEndDragHandler.OnEndDrag(PointerEventData eventData) { if (onEnd != null) onEnd.OnNext(eventData); }

        public IObservable<PointerEventData> OnBeginDragAsObservable() { return onBegin ?? (onBegin = new Subject<PointerEventData>()); }
        public IObservable<PointerEventData> OnEndDragAsObservable() { return onEnd ?? (onEnd = new Subject<PointerEventData>()); }

        protected override void RaiseOnCompletedOnDestroy()
        {
            if (onBegin != null) onBegin.OnCompleted();
            if (onEnd != null) onEnd.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnEnableAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnDisableAsObservable();
        }

        public static IObservable<Unit> OnTransformParentChangedAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableTransformChangedTrigger>(component.gameObject).OnTransformParentChangedAsObservable();
        }

        public static IObservable<Unit> OnTransformChildrenChangedAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableTransformChangedTrigger>(component.gameObject).OnTransformChildrenChangedAsObservable();
        }

        public static IObservable<Unit> OnRectTransformDimensionsChangeAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableTransformChangedTrigger>(component.gameObject).OnRectTransformDimensionsChangeAsObservable();
        }

        public static IObservable<Collision> OnCollisionEnterAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Collision>();
            return GetOrAddComponent<ObservableCollisionTrigger>(component.gameObject).OnCollisionEnterAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerTrigger>(component.gameObject).OnPointerDownAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerUpAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerTrigger>(component.gameObject).OnPointerUpAsObservable();
        }

        public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservablePointerTrigger>(component.gameObject).OnPointerClickAsObservable();
        }

        public static IObservable<PointerEventData> OnBeginDragAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableDragTrigger>(component.gameObject).OnBeginDragAsObservable();
        }

        public static IObservable<PointerEventData> OnEndDragAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<PointerEventData>();
            return GetOrAddComponent<ObservableDragTrigger>(component.gameObject).OnEndDragAsObservable();
        }
    }
}
