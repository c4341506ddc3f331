// Stand-in for UnityEngine.RectTransform. UI world space is screen pixels: a RectTransform with no parent is the
// screen (Screen.width x Screen.height, its pivot placed on the screen), one whose parent is no RectTransform is screen-sized.
using System;

namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100), m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        RectTransform ParentRT => m_Parent as RectTransform;
        static Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);

        Vector2 AnchorReference(RectTransform p)
        {
            var pr = p.rect;
            var a = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x, m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return pr.min + Vector2.Scale(pr.size, a);
        }

        internal override Vector3 GetLocalPosition()
        {
            var p = ParentRT;
            if (p != null) { var r = AnchorReference(p) + m_AnchoredPosition; return new Vector3(r.x, r.y, m_LocalPosition.z); }
            if (m_Parent == null) { var s = ScreenSize; return new Vector3(s.x * m_Pivot.x, s.y * m_Pivot.y, 0); }
            return m_LocalPosition;
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            var p = ParentRT;
            if (p != null) m_AnchoredPosition = (Vector2)v - AnchorReference(p);
            m_LocalPosition = v;
        }

        public Rect rect
        {
            get
            {
                var p = ParentRT;
                var size = p != null ? Vector2.Scale(p.rect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta : ScreenSize;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { if (m_AnchorMin != value) { m_AnchorMin = value; Changed(); } } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { if (m_AnchorMax != value) { m_AnchorMax = value; Changed(); } } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { if (m_SizeDelta != value) { m_SizeDelta = value; Changed(); } } }
        public Vector2 pivot { get { return m_Pivot; } set { if (m_Pivot != value) { m_Pivot = value; Changed(); } } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = value; m_LocalPosition.z = value.z; }
        }
        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                var d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
                Changed();
            }
        }
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                var d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
                Changed();
            }
        }

        Vector2 ParentSize => ParentRT != null ? ParentRT.rect.size : ScreenSize;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var sd = m_SizeDelta;
            sd[i] = size - ParentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }

        /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] corners)
        {
            if (corners == null || corners.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            if (corners == null || corners.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(corners);
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }

        // Unity sends OnRectTransformDimensionsChange to the object and to the children whose rects follow it
        void Changed()
        {
            if (m_GameObject == null) return;
            foreach (var go in Engine.Subtree(m_GameObject))
                if (go.transform is RectTransform) Engine.Notify(go, "OnRectTransformDimensionsChange");
        }
    }
}
