// Stand-in for UnityEngine.Transform and RectTransform: the scene tree and positions composed through the parents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        /// <summary>Root transforms of the scene (not assets), in creation order.</summary>
        internal static readonly List<Transform> s_Roots = new List<Transform>();

        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.Normalized(); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => localRotation = m_Parent == null ? value.Normalized() : Quaternion.Inverse(m_Parent.rotation) * value.Normalized();
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>
        /// The product here is per axis, ignoring rotation. Unity's lossyScale also reflects
        /// rotated parents, so the two differ under rotated parents with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 position)
        {
            var p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // ---- hierarchy ----
        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent || m_Destroyed) return;
            for (var a = p; a != null; a = a.m_Parent)
                if (a == this) { Debug.LogError("SetParent: a transform cannot be the parent of itself"); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            Detach();
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else if (!gameObject.IsAsset) s_Roots.Add(this);
            if (p != null && p.gameObject.IsAsset && !gameObject.IsAsset) gameObject.IsAsset = true;
            if (worldPositionStays)
            {
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                rotation = rot;
                position = pos;
            }
            if (wasActive != gameObject.activeInHierarchy) Lifecycle.Refresh(gameObject);
        }

        /// <summary>Takes this transform out of its parent's children (or the scene roots).</summary>
        internal void Detach()
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else s_Roots.Remove(this);
            m_Parent = null;
        }

        List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : s_Roots;

        public int GetSiblingIndex() => Siblings.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (!s.Remove(this)) return;
            s.Insert(Math.Clamp(index, 0, s.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a child by name, or by an `a/b/c` path; inactive children are included.</summary>
        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform hit = null;
                foreach (var c in t.m_Children)
                    if (c.gameObject.m_Name == part && !c.m_Destroyed) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }

        /// <summary>Replaces this transform by a new one of type T on the same object (Transform to RectTransform).</summary>
        internal T ConvertTo<T>() where T : Transform, new()
        {
            var n = new T { m_GameObject = m_GameObject, m_Parent = m_Parent, m_Children = m_Children,
                m_LocalPosition = m_LocalPosition, m_LocalRotation = m_LocalRotation, m_LocalScale = m_LocalScale };
            var list = Siblings;
            int i = list.IndexOf(this);
            if (i >= 0) list[i] = n;
            foreach (var c in m_Children) c.m_Parent = n;
            m_GameObject.m_Components[0] = n;
            m_Children = new List<Transform>();
            m_Destroyed = true;
            return n;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        public RectTransform() { }

        /// <summary>Kept equal to localPosition's x and y.</summary>
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchor reference point, so it differs from
            // localPosition when the anchors are apart or not at the parent's pivot; this stub
            // ignores the anchors.
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        /// <summary>
        /// The size comes from sizeDelta alone. In Unity it is sizeDelta plus the parent's size
        /// times (anchorMax - anchorMin), so stretched anchors give other sizes.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }
}
