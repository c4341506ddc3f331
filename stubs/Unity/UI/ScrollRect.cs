// Stand-in for UnityEngine.UI.ScrollRect. It moves its content (in world space, which for UI is screen
// pixels) when dragged, keeps it inside the viewport (Elastic springs back with its elasticity, Clamped
// snaps, Unrestricted leaves it), carries on with inertia, its velocity decaying by decelerationRate
// per second, and sends onValueChanged(normalizedPosition) from LateUpdate whenever the content moved.
// Normalized positions follow Unity: 0 = left/bottom edge shown, 1 = right/top; NaN is ignored.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// No IScrollHandler here, unlike Unity's ScrollRect, so the mouse wheel does not scroll it,
    /// and there are no scrollbars or scrollSensitivity.
    /// </summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float elasticity = 0.1f;
        public bool inertia = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_PointerStart;
        [NonSerialized] private Vector3 m_ContentStart;
        [NonSerialized] private Vector3 m_PrevContentPosition;
        [NonSerialized] private Vector2 m_PrevNormalized = new Vector2(float.NaN, float.NaN);
        private static readonly Vector3[] corners = new Vector3[4];

        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        private RectTransform viewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        private static void Bounds(RectTransform rt, out Vector2 min, out Vector2 max)
        {
            rt.GetWorldCorners(corners);
            min = new Vector2(Mathf.Min(corners[0].x, corners[2].x), Mathf.Min(corners[0].y, corners[2].y));
            max = new Vector2(Mathf.Max(corners[0].x, corners[2].x), Mathf.Max(corners[0].y, corners[2].y));
        }

        // Content bounds, widened to the view's size around the content pivot when smaller (as Unity does).
        private void ContentBounds(Vector2 viewSize, out Vector2 min, out Vector2 max)
        {
            Bounds(content, out min, out max);
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = viewSize[axis] - (max[axis] - min[axis]);
                if (excess <= 0f) continue;
                min[axis] -= excess * content.pivot[axis];
                max[axis] += excess * (1f - content.pivot[axis]);
            }
        }

        private float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Vector2 vMin, vMax, cMin, cMax;
            Bounds(viewRect, out vMin, out vMax);
            ContentBounds(vMax - vMin, out cMin, out cMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            if (hidden <= 0f || Mathf.Approximately(hidden, 0f)) return vMin[axis] > cMin[axis] ? 1f : 0f;
            return (vMin[axis] - cMin[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (content == null || float.IsNaN(value)) return;
            Vector2 vMin, vMax, cMin, cMax;
            Bounds(viewRect, out vMin, out vMax);
            ContentBounds(vMax - vMin, out cMin, out cMax);
            float hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
            float delta = vMin[axis] - value * hidden - cMin[axis];
            if (Mathf.Abs(delta) < 0.01f) return;
            var p = content.position;
            // Velocity is left as it is in this stub, unlike Unity, which zeroes the velocity on
            // this axis when a normalized position is set, so here inertia can carry the content
            // on afterwards.
            p[axis] += delta;
            content.position = p;
        }

        // How far the content must move (after moving by delta) to fill the view.
        private Vector2 Offset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (movementType == MovementType.Unrestricted) return offset;
            Vector2 vMin, vMax, cMin, cMax;
            Bounds(viewRect, out vMin, out vMax);
            ContentBounds(vMax - vMin, out cMin, out cMax);
            for (int axis = 0; axis < 2; axis++)
            {
                if (axis == 0 ? !horizontal : !vertical) continue;
                float min = cMin[axis] + delta[axis], max = cMax[axis] + delta[axis];
                if (min > vMin[axis]) offset[axis] = vMin[axis] - min;
                else if (max < vMax[axis]) offset[axis] = vMax[axis] - max;
            }
            return offset;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            m_PointerStart = eventData.position;
            m_ContentStart = content.position;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            var move = eventData.position - m_PointerStart;
            if (!horizontal) move.x = 0f;
            if (!vertical) move.y = 0f;
            var target = m_ContentStart + (Vector3)move;
            // Only Clamped is corrected while dragging, so Elastic content follows the pointer one
            // to one past the edge, unlike Unity, which shrinks the overshoot with a rubber-band
            // curve.
            if (movementType == MovementType.Clamped) target += (Vector3)Offset(target - content.position);
            content.position = target;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        void LateUpdate()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            var offset = Offset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                var position = content.position;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (movementType == MovementType.Elastic && offset[axis] != 0f)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = Mathf.SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, elasticity, Mathf.Infinity, dt);
                        m_Velocity[axis] = Mathf.Abs(speed) < 1f ? 0f : speed;
                    }
                    else if (inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1f) m_Velocity[axis] = 0f;
                        position[axis] += m_Velocity[axis] * dt;
                    }
                    else m_Velocity[axis] = 0f;
                }
                if (movementType == MovementType.Clamped) position += (Vector3)Offset(position - content.position);
                content.position = position;
            }
            if (m_Dragging && inertia && dt > 0f)
                m_Velocity = Vector2.Lerp(m_Velocity, (Vector2)((content.position - m_PrevContentPosition) / dt), dt * 10f);
            var normalized = normalizedPosition;
            if (content.position != m_PrevContentPosition || normalized != m_PrevNormalized) onValueChanged.Invoke(normalized);
            m_PrevContentPosition = content.position;
            m_PrevNormalized = normalized;
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The stand-in has no layout groups (rectangles keep the sizes they are given), so there is
    /// nothing to rebuild.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
