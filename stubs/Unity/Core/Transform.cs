// Stand-in for UnityEngine.Transform: hierarchy (enumerable children), local/world position, rotation and scale.
// Setting the position of a destroyed transform throws MissingReferenceException, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        internal virtual Vector3 GetLocalPosition() => m_LocalPosition;
        internal virtual void SetLocalPosition(Vector3 v) { m_LocalPosition = v; }

        public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            // Only the position setter checks for destruction; this getter and the other members
            // keep working on a destroyed transform, where Unity throws MissingReferenceException.
            get { return m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set
            {
                if (m_Destroyed) throw new MissingReferenceException("The object of type 'Transform' has been destroyed but you are still trying to access it.");
                localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
            }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformVector(Vector3 v) => worldToLocalMatrix.MultiplyVector(v);

        public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.World ? t : TransformDirection(t); }
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // ---- hierarchy
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        public IEnumerator GetEnumerator() { for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i]; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot make " + name + " a child of itself or of its own child."); return; }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            var old = m_Parent;
            if (old != null) Engine.RemoveRef(old.m_Children, this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
                position = wp;
            }
            foreach (var go in Engine.Subtree(m_GameObject)) Engine.Notify(go, "OnTransformParentChanged");
            if (old != null) Engine.Notify(old.m_GameObject, "OnTransformChildrenChanged");
            if (p != null) Engine.Notify(p.m_GameObject, "OnTransformChildrenChanged");
            if (m_GameObject.activeInHierarchy != wasActive) Engine.Refresh(m_GameObject, true);
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.m_Parent) if (t == p) return true;
            return false;
        }

        public int GetSiblingIndex() => m_Parent == null ? Engine.RootIndex(this) : Engine.IndexOfRef(m_Parent.m_Children, this);
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, while Unity moves it among the scene's root
            // objects.
            if (m_Parent == null) return;
            var l = m_Parent.m_Children;
            Engine.RemoveRef(l, this);
            l.Insert(Mathf.Clamp(index, 0, l.Count), this);
            Engine.Notify(m_Parent.m_GameObject, "OnTransformChildrenChanged");
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
