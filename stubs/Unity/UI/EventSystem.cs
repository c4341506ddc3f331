// Stand-in for UnityEngine.EventSystems: UIBehaviour, event data, handler interfaces, ExecuteEvents and
// an EventSystem that also does the input module's work. Each frame (Engine.BeforeUpdate, so before
// game scripts) it turns Input's touches (or, with none, the left mouse button) into pointer events:
// down on the topmost raycast target's handler, up, click when released over the same handler, and
// begin-drag/drag/end-drag once the pointer moved pixelDragThreshold pixels. Raycasts hit active
// Graphics with raycastTarget whose screen rectangle (UI world space is screen pixels) holds the point,
// inside any Mask/RectMask2D above them and not under a CanvasGroup with blocksRaycasts off; topmost
// first: higher Canvas sortingOrder, then later in hierarchy draw order (later sibling / deeper).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        protected EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Left is the only button in this stub. Unity's InputButton also has Right and Middle.
        /// </summary>
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int clickCount;
        public float clickTime;
        public bool eligibleForClick;
        public bool dragging;
        public bool useDragThreshold = true;
        public GameObject pointerEnter;
        public GameObject pointerPress;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>Unity's way to send an event to the handlers on one GameObject; a host may use it to click.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, d) => h.OnInitializePotentialDrag((PointerEventData)d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);
        public static readonly EventFunction<IDropHandler> dropHandler = (h, d) => h.OnDrop((PointerEventData)d);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);

        /// <summary>Calls every enabled component of target implementing T; true if there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
            {
                var h = c as T;
                if (h == null || c == null) continue;
                var b = c as Behaviour;
                if (b != null && !b.enabled) continue;
                // A handler that throws here ends Execute and skips the remaining components.
                // Unity instead catches the exception, logs it with Debug.LogException and goes on
                // to the next handler.
                functor(h, eventData);
                any = true;
            }
            return any;
        }

        /// <summary>Sends to the first object from root up its parents that handles T; returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : class, IEventSystemHandler
        {
            var go = GetEventHandler<T>(root);
            if (go != null) Execute(go, eventData, functor);
            return go;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : class, IEventSystemHandler
        {
            if (go == null || !go.activeInHierarchy) return false;
            foreach (var c in go.GetComponents<Component>())
            {
                var b = c as Behaviour;
                if (c is T && (b == null || b.enabled)) return true;
            }
            return false;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : class, IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
            set { if (value != null) { systems.Remove(value); systems.Insert(0, value); } }
        }

        public int pixelDragThreshold = 10;

        [NonSerialized] private GameObject selected;
        [NonSerialized] private readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();
        [NonSerialized] private readonly List<RaycastResult> hits = new List<RaycastResult>();

        public GameObject currentSelectedGameObject { get { return selected; } }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // This stub has no guard against a select or deselect handler calling
            // SetSelectedGameObject again while a selection is in progress. Unity logs an error
            // for such a nested call and ignores it.
            if (selected == this.selected) return;
            ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var found = new List<KeyValuePair<Graphic, List<int>>>();
            foreach (var g in Graphic.enabledGraphics)
            {
                if (g == null || !g.raycastTarget || !g.IsActive() || !Graphic.Hit(g, eventData.position)) continue;
                found.Add(new KeyValuePair<Graphic, List<int>>(g, DrawOrder(g)));
            }
            found.Sort((a, b) => Compare(b.Value, a.Value));
            for (int i = 0; i < found.Count; i++)
                raycastResults.Add(new RaycastResult
                {
                    gameObject = found[i].Key.gameObject
                });
        }

        // Sort key: canvas sortingOrder, then sibling indices from the root down (pre-order = draw order).
        private static List<int> DrawOrder(Graphic g)
        {
            var path = new List<int>();
            for (var t = g.transform; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            var canvas = g.canvas;
            path.Insert(0, canvas != null ? canvas.drawOrder : 0);
            return path;
        }

        private static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }

        protected override void OnEnable()
        {
            if (!systems.Contains(this)) systems.Add(this);
            Engine.BeforeUpdate += Process;
        }

        protected override void OnDisable()
        {
            Engine.BeforeUpdate -= Process;
            systems.Remove(this);
            pointers.Clear();
        }

        private void Process()
        {
            if (this == null || current != this) return;
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    var t = Input.GetTouch(i);
                    bool down = t.phase == TouchPhase.Began, up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                    ProcessPointer(t.fingerId, t.position, down, up);
                    if (up) pointers.Remove(t.fingerId);
                }
                return;
            }
            bool pressed = Input.GetMouseButtonDown(0), released = Input.GetMouseButtonUp(0);
            PointerEventData last;
            Vector2 pos = Input.mousePosition;
            // A mouse that has not moved and has no button down is skipped for the frame, so hover
            // enter and exit do not change when UI moves under a still cursor. Unity's input
            // module processes the mouse, including hover, every frame.
            if (!pressed && !released && pointers.TryGetValue(-1, out last) && last.position == pos && !Input.GetMouseButton(0)) return;
            ProcessPointer(-1, pos, pressed, released);
        }

        private void ProcessPointer(int id, Vector2 pos, bool pressed, bool released)
        {
            PointerEventData p;
            if (!pointers.TryGetValue(id, out p)) pointers[id] = p = new PointerEventData(this) { position = pos };
            p.delta = pressed ? Vector2.zero : pos - p.position;
            p.position = pos;
            RaycastAll(p, hits);
            p.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default(RaycastResult);
            var over = p.pointerCurrentRaycast.gameObject;
            if (id < 0 || !released) EnterExit(p, over);

            if (pressed)
            {
                p.eligibleForClick = true;
                p.dragging = false;
                p.pressPosition = pos;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != selected) SetSelectedGameObject(null, p);
                var press = ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                float now = Time.unscaledTime;
                p.clickCount = press == p.pointerPress && now - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
                p.clickTime = now;
                p.pointerPress = press;
                p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
                if (p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.initializePotentialDrag);
            }
            if (released)
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (p.pointerPress != null && p.pointerPress == click && p.eligibleForClick) ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
                else if (p.pointerDrag != null && p.dragging) ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.dropHandler);
                p.eligibleForClick = false;
                p.pointerPress = null;
                if (p.pointerDrag != null && p.dragging) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
                p.dragging = false;
                p.pointerDrag = null;
                if (id >= 0) EnterExit(p, null);
                return;
            }
            if (p.pointerDrag == null || (id < 0 && !Input.GetMouseButton(0))) return;
            if (!p.dragging && (!p.useDragThreshold || (pos - p.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold))
            {
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                p.dragging = true;
            }
            if (p.dragging && p.IsPointerMoving())
            {
                if (p.pointerPress != p.pointerDrag)
                {
                    ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                    p.eligibleForClick = false;
                    p.pointerPress = null;
                }
                ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
            }
        }

        // Exit the old hovered handler and enter the new one when the hovered object changes.
        private void EnterExit(PointerEventData p, GameObject over)
        {
            if (over == p.pointerEnter) return;
            var old = p.pointerEnter;
            p.pointerEnter = over;
            // ExecuteHierarchy reaches only the nearest handler at or above each object. Unity
            // sends exit to every object from the old target up to the ancestor it shares with the
            // new one, and enter to every object from the new target up to that ancestor, leaving
            // the shared part untouched.
            ExecuteEvents.ExecuteHierarchy(old, p, ExecuteEvents.pointerExitHandler);
            ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerEnterHandler);
        }
    }
}
