// Stand-in for UnityEngine's Transform and RectTransform (the engine is not on this machine): hierarchy, sibling order, positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public Transform root { get { Transform t = this; while (!ReferenceEquals(t.parentField, null)) t = t.parentField; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        // A child by name, or a path of names separated by '/'.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; !ReferenceEquals(t, null); t = t.parentField)
                if (t == p)
                    return true;
            return false;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField))
                return;
            Vector3 position = this.position;
            Quaternion rotation = this.rotation;
            bool was = gameObject.activeInHierarchy;
            SetParentInternal(p);
            // Only position and rotation are restored here, so the local scale stays and the world
            // scale changes under a scaled parent; Unity's SetParent with worldPositionStays also
            // keeps the world scale.
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
            if (was != gameObject.activeInHierarchy)
                PlayerLoop.ActiveChanged(gameObject, !was);
        }

        internal void SetParentInternal(Transform p)
        {
            if (!ReferenceEquals(parentField, null))
                parentField.children.Remove(this);
            else
                GameObject.roots.Remove(gameObject);
            parentField = p;
            if (!ReferenceEquals(p, null))
                p.children.Add(this);
            else
                GameObject.roots.Add(gameObject);
        }

        List<Transform> Siblings { get { return ReferenceEquals(parentField, null) ? null : parentField.children; } }

        public int GetSiblingIndex() { return Siblings == null ? GameObject.roots.IndexOf(gameObject) : Siblings.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            // A root object stays where it is here, though GetSiblingIndex reads its place among
            // the roots; Unity reorders root objects in the scene as well.
            if (Siblings == null)
                return;
            Siblings.Remove(this);
            Siblings.Insert(Mathf.Clamp(index, 0, Siblings.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return ReferenceEquals(parentField, null) ? m_LocalScale : Vector3.Scale(parentField.lossyScale, m_LocalScale); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(parentField, null) ? m_LocalRotation : parentField.rotation * m_LocalRotation; }
            set { m_LocalRotation = ReferenceEquals(parentField, null) ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return ReferenceEquals(parentField, null) ? m_LocalPosition : parentField.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = ReferenceEquals(parentField, null) ? value : parentField.InverseTransformPoint(value); }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                m_LocalRotation = m_LocalRotation * q;
            else
                rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void Translate(Vector3 translation) { position += rotation * translation; }
    }

    // Every object here carries a RectTransform (it is a Transform), so UI and world objects are alike.
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        // The size follows the parent's rect between the anchors (a Canvas spans the screen).
        public Rect rect
        {
            get
            {
                Vector2 screen = new Vector2(Screen.width, Screen.height);
                Vector2 size = GetComponent<Canvas>() != null ? screen
                    : Vector2.Scale(parent is RectTransform p ? p.rect.size : screen, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
