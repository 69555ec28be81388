// Stand-in for UnityEngine's Transform and RectTransform: the hierarchy (children in sibling order, "/" paths)
// and plain local position/rotation/scale; world values follow the parent chain.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent == null ? (IsScreenCanvas ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : m_LocalPosition) : m_Parent.TransformPoint(m_LocalPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Mul(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Inv(float v) { return v == 0f ? 0f : 1f / v; }

        // A root canvas drawn over the screen covers it: its centre is the screen's, its size the screen's.
        internal bool IsScreenCanvas
        {
            get
            {
                Canvas c = m_Parent == null ? gameObject.GetComponent<Canvas>() : null;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay;
            }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Mul(lossyScale, p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            return Mul(Quaternion.Inverse(rotation) * (p - position), new Vector3(Inv(s.x), Inv(s.y), Inv(s.z)));
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = relativeTo == Space.World ? position + translation : position + TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Translate(Vector3 translation, Transform relativeTo) { position = relativeTo != null ? position + relativeTo.TransformDirection(translation) : position + translation; }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
        /// <summary>
        /// The axis times the angle is taken as Euler angles here, unlike Unity, which turns by the
        /// angle about the axis itself.
        /// </summary>
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) { Rotate(axis * angle, relativeTo); }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // ---- hierarchy ----
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == null) p = null;
            if (p == m_Parent) return;
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this) { Debug.LogError("SetParent: a transform cannot be parented to its own child"); return; }
            }
            bool was = gameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ws.x * Inv(ps.x), ws.y * Inv(ps.y), ws.z * Inv(ps.z));
            }
            Lifecycle.ActiveChanged(gameObject, was);
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        public int GetSiblingIndex() { return m_Parent == null ? Host.RootIndex(this) : m_Parent.m_Children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here; Unity reorders the scene's root objects
            // instead.
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children)
                {
                    if (c.name == part && !c.m_Destroyed) { next = c; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        internal virtual void CopyFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        // anchoredPosition is kept as the local position's x/y (exact for centred anchors)
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = m_Parent as RectTransform;
                return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = IsScreenCanvas ? Screen.width : ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = IsScreenCanvas ? Screen.height : ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
            set
            {
                Vector2 d = new Vector2(value.x - offsetMin.x, value.y - offsetMin.y);
                sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * (1f - pivot.x), anchoredPosition.y + d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
            set
            {
                Vector2 d = new Vector2(value.x - offsetMax.x, value.y - offsetMax.y);
                sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * pivot.x, anchoredPosition.y + d.y * pivot.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size - ps.x * (anchorMax.x - anchorMin.x), sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size - ps.y * (anchorMax.y - anchorMin.y));
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool horizontal = edge == Edge.Left || edge == Edge.Right;
            float anchor = edge == Edge.Left || edge == Edge.Bottom ? 0f : 1f;
            if (horizontal)
            {
                anchorMin = new Vector2(anchor, anchorMin.y);
                anchorMax = new Vector2(anchor, anchorMax.y);
                sizeDelta = new Vector2(size, sizeDelta.y);
                float x = anchor == 0f ? inset + size * pivot.x : -inset - size * (1f - pivot.x);
                anchoredPosition = new Vector2(x, anchoredPosition.y);
            }
            else
            {
                anchorMin = new Vector2(anchorMin.x, anchor);
                anchorMax = new Vector2(anchorMax.x, anchor);
                sizeDelta = new Vector2(sizeDelta.x, size);
                float y = anchor == 0f ? inset + size * pivot.y : -inset - size * (1f - pivot.y);
                anchoredPosition = new Vector2(anchoredPosition.x, y);
            }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            var r = (RectTransform)src;
            anchorMin = r.anchorMin;
            anchorMax = r.anchorMax;
            pivot = r.pivot;
            sizeDelta = r.sizeDelta;
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
