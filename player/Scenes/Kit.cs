// Small helpers the scene and prefab builders use to put object trees together in code, the way a scene file
// or prefab would hold them: plain objects, UI elements (screen pixels), buttons, texts, cameras, animators.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static class Kit
    {
        public static GameObject Go(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        public static T Add<T>(GameObject go) where T : Component
        {
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>A root screen-space canvas.</summary>
        public static Canvas Canvas(string name, int sortingOrder = 0, Transform parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                Stretch(go);
            }
            var canvas = go.AddComponent<Canvas>();
            canvas.sortingOrder = sortingOrder;
            if (parent != null) canvas.overrideSorting = true;
            return canvas;
        }

        /// <summary>A UI element centred on its parent's centre plus (x, y), w x h pixels.</summary>
        public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            rt.sizeDelta = new Vector2(w, h);
            rt.anchoredPosition = new Vector2(x, y);
            return go;
        }

        /// <summary>A UI element filling its parent.</summary>
        public static GameObject Panel(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            Stretch(go);
            return go;
        }

        public static void Stretch(GameObject go)
        {
            var rt = (RectTransform)go.transform;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
        }

        public static Image Image(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100)
        {
            var image = Ui(name, parent, x, y, w, h).AddComponent<Image>();
            return image;
        }

        public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0, float w = 300, float h = 60)
        {
            var t = Ui(name, parent, x, y, w, h).AddComponent<Text>();
            t.raycastTarget = false;
            t.text = text;
            return t;
        }

        /// <summary>A button (image, animator for its Pressed state, label) calling onClick.</summary>
        public static Button Button(string name, Transform parent, UnityAction onClick, float x = 0, float y = 0, float w = 160, float h = 80)
        {
            var go = Ui(name, parent, x, y, w, h);
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            Animator(go, "Normal", "Pressed");
            return button;
        }

        public static Camera Camera(string name, Vector3 position, Quaternion rotation, bool main = true, Transform parent = null)
        {
            var go = Go(name, parent, position);
            go.transform.rotation = rotation;
            if (main) go.tag = "MainCamera";
            return go.AddComponent<Camera>();
        }

        public static EventSystem EventSystem()
        {
            return Go("EventSystem").AddComponent<EventSystem>();
        }

        /// <summary>An animator whose controller holds the given states (the first is the default).</summary>
        public static Animator Animator(GameObject go, params string[] states)
        {
            var animator = Add<Animator>(go);
            foreach (var s in states) animator.AddState(s);
            return animator;
        }

        /// <summary>A blank audio source with a placeholder clip.</summary>
        public static AudioSource Audio(GameObject go, string clipName, bool playOnAwake = false)
        {
            var source = go.AddComponent<AudioSource>();
            source.clip = AudioClip.Create(clipName, 44100, 1, 44100, false);
            source.playOnAwake = playOnAwake;
            return source;
        }

        /// <summary>A 3D placeholder: a cube mesh renderer and, if asked, a box collider.</summary>
        public static GameObject Model(string name, Transform parent, Vector3 localPosition = default(Vector3), bool collider = false)
        {
            var go = Go(name, parent, localPosition);
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (collider) go.AddComponent<BoxCollider>();
            return go;
        }

        public static Texture2D Texture(string name)
        {
            var t = new Texture2D(2, 2);
            t.name = name;
            return t;
        }

        public static Sprite Sprite(string name)
        {
            var s = UnityEngine.Sprite.Create(Texture(name), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        public static Material Material(string name)
        {
            var m = new Material(Shader.Find("Standard"));
            m.name = name;
            return m;
        }

        public static T[] Components<T>(params GameObject[] objects) where T : Component
        {
            return Array.ConvertAll(objects, o => o.GetComponent<T>());
        }
    }

    /// <summary>
    /// Stands in for an EventTrigger entry of a scene: passes the pointer events of a UI hit area to plain
    /// methods (for scripts such as HangarHatchClick whose MouseUp/MouseDrag are wired in the scene).
    /// </summary>
    public class PointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public readonly UnityEvent onDown = new UnityEvent(), onUp = new UnityEvent(), onClick = new UnityEvent(), onDrag = new UnityEvent(), onEndDrag = new UnityEvent();

        public void OnPointerDown(PointerEventData e) { onDown.Invoke(); }
        public void OnPointerUp(PointerEventData e) { onUp.Invoke(); }
        public void OnPointerClick(PointerEventData e) { onClick.Invoke(); }
        public void OnBeginDrag(PointerEventData e) { }
        public void OnDrag(PointerEventData e) { onDrag.Invoke(); }
        public void OnEndDrag(PointerEventData e) { onEndDrag.Invoke(); }
    }
}
