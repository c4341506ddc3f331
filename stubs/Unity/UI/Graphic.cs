// Stand-in for Unity UI's drawable parts: Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility
// (UnityEngine) and Graphic, MaskableGraphic, Text, Image, RawImage, Mask, RectMask2D (UnityEngine.UI).
// Nothing is drawn: components hold their values. UI world space is screen pixels, so screen points map
// straight to world points. CrossFadeAlpha/CrossFadeColor fade the CanvasRenderer colour over frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// ScreenSpaceCamera (1) is missing in this stub, unlike Unity's RenderMode, which has it
    /// between these two values.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, WorldSpace = 2 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
        public float scaleFactor = 1f;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        /// <summary>The order a nested canvas draws in: its own when it overrides sorting, else its root's.</summary>
        internal int drawOrder
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null && c.overrideSorting) return c.sortingOrder;
                }
                return rootCanvas.sortingOrder;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public class CanvasRenderer : Component
    {
        [NonSerialized] private Color m_Color = Color.white;

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
    }

    public static class RectTransformUtility
    {
        /// <summary>The camera is not needed: UI world space is screen pixels.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Ignores cam and always returns true in this stub, unlike Unity, which casts a ray
            // through cam (null meaning screen-space overlay) and returns false when that ray
            // misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            return rect.rect.Contains(local);
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        internal static readonly List<Graphic> enabledGraphics = new List<Graphic>();
        private static Material s_DefaultMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        public bool raycastTarget = true;
        [NonSerialized] private Coroutine m_Fade;

        public static Material defaultGraphicMaterial
        {
            get
            {
                if (s_DefaultMaterial == null) s_DefaultMaterial = new Material(Shader.Find("UI/Default"));
                return s_DefaultMaterial;
            }
        }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>Falls back to the shared default UI material, as Unity does.</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var c = canvasRenderer.GetColor();
            c.a = alpha;
            CrossFadeColor(c, duration, ignoreTimeScale, true);
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            var renderer = canvasRenderer;
            var from = renderer.GetColor();
            if (!useAlpha) targetColor.a = from.a;
            if (m_Fade != null) StopCoroutine(m_Fade);
            m_Fade = null;
            if (duration <= 0f || !gameObject.activeInHierarchy) renderer.SetColor(targetColor);
            else m_Fade = StartCoroutine(Fade(renderer, from, targetColor, duration, ignoreTimeScale));
        }

        private IEnumerator Fade(CanvasRenderer renderer, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0f; t < duration; )
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetColor(Color.Lerp(from, to, t / duration));
                yield return null;
            }
            m_Fade = null;
        }

        protected override void OnEnable()
        {
            enabledGraphics.RemoveAll(g => g == null);
            enabledGraphics.Add(this);
        }

        protected override void OnDisable() { enabledGraphics.Remove(this); }

        /// <summary>Does a raycast at a screen point hit g? Its rectangle must hold the point, under an enabled
        /// Canvas, inside every Mask/RectMask2D above it, with no CanvasGroup above blocking raycasts.</summary>
        internal static bool Hit(Graphic g, Vector2 point)
        {
            if (!Contains(g.rectTransform, point)) return false;
            bool underCanvas = false, groupsApply = true;
            for (var t = g.transform; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null) { if (!canvas.enabled) return false; underCanvas = true; }
                var group = t.GetComponent<CanvasGroup>();
                if (groupsApply && group != null && group.enabled)
                {
                    if (!group.blocksRaycasts) return false;
                    if (group.ignoreParentGroups) groupsApply = false;
                }
                if (t == g.transform) continue;
                var mask = t.GetComponent<Mask>();
                var rectMask = t.GetComponent<RectMask2D>();
                if ((mask != null && mask.enabled || rectMask != null && rectMask.enabled) && !Contains(t as RectTransform, point)) return false;
            }
            return underCanvas;
        }

        private static readonly Vector3[] corners = new Vector3[4];

        internal static bool Contains(RectTransform rect, Vector2 point)
        {
            if (rect == null) return false;
            rect.GetWorldCorners(corners);
            float minX = Mathf.Min(corners[0].x, corners[2].x), maxX = Mathf.Max(corners[0].x, corners[2].x);
            float minY = Mathf.Min(corners[0].y, corners[2].y), maxY = Mathf.Max(corners[0].y, corners[2].y);
            return point.x >= minX && point.x <= maxX && point.y >= minY && point.y <= maxY;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Shown in place of sprite while set; reads back the sprite when not set.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
            set { m_OverrideSprite = value; }
        }

        /// <summary>Sizes the rectangle to the shown sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Uses the sprite's raw pixel size in this stub, unlike Unity, which divides width and
            // height by the image's pixelsPerUnit ratio (sprite over canvas reference) and rounds
            // them.
            rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    /// <summary>Clips raycasts to its rectangle (see Graphic.Hit).</summary>
    public class Mask : UIBehaviour
    {
    }

    public class RectMask2D : UIBehaviour { }
}
