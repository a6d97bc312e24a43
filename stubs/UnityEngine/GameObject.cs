// Stand-in for UnityEngine.GameObject: name, tag, layer, active flags, components and scene look-up.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        [NonSerialized] bool m_IsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform), true) { }

        public GameObject(string name, params Type[] components) : this(name, typeof(Transform), true)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool sceneRoot)
        {
            m_Name = name ?? "";
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = this;
            m_Components.Add(t);
            if (sceneRoot) Transform.s_Roots.Add(t);
        }

        /// <summary>Makes a GameObject that is an asset (a prefab in a bundle), not a scene object.</summary>
        internal static GameObject CreateAsset(string name) => new GameObject(name, typeof(Transform), false) { m_IsAsset = true };

        /// <summary>Asset objects (prefabs) get no messages, are not found by Find and never update.
        /// Setting it marks the whole hierarchy.</summary>
        internal bool IsAsset
        {
            get => m_IsAsset;
            set
            {
                m_IsAsset = value;
                if (value) Transform.s_Roots.Remove(transform);
                else if (transform.m_Parent == null && !m_Destroyed && !Transform.s_Roots.Contains(transform)) Transform.s_Roots.Add(transform);
                foreach (var c in transform.m_Children) c.gameObject.IsAsset = value;
            }
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, whereas Unity throws a UnityException when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// There is no range check here, whereas Unity reports an error for a layer outside 0 to
        /// 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.m_Parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false here, where
        /// Unity reports an error.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) return null;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform)) transform.ConvertTo<RectTransform>();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Behaviour b && !m_IsAsset && activeInHierarchy) Lifecycle.Wake(b);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.m_Components)
                if (c is T t && !c.m_Destroyed) list.Add(t);
            foreach (var ch in go.transform.m_Children) Collect(ch.gameObject, includeInactive, list);
        }

        // ---- scene look-up ----
        /// <summary>The scene's root objects (for the host), in order.</summary>
        public static GameObject[] SceneRoots() => Transform.s_Roots.ConvertAll(t => t.gameObject).ToArray();

        /// <summary>Finds an active scene object by name, or by an `a/b/c` path.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string first = name.TrimStart('/'), rest = null;
            int slash = first.IndexOf('/');
            if (slash >= 0) { rest = first.Substring(slash + 1); first = first.Substring(0, slash); }
            foreach (var root in Transform.s_Roots.ToArray())
            {
                var hit = FindIn(root, first, rest, name.StartsWith("/"));
                if (hit != null) return hit;
            }
            return null;
        }

        static GameObject FindIn(Transform t, string first, string rest, bool rootOnly)
        {
            if (!t.gameObject.m_ActiveSelf || t.m_Destroyed) return null;
            if (t.name == first)
            {
                var hit = rest == null ? t : t.Find(rest);
                if (hit != null && hit.gameObject.activeInHierarchy) return hit.gameObject;
            }
            if (rootOnly) return null;
            foreach (var c in t.m_Children.ToArray())
            {
                var g = FindIn(c, first, rest, false);
                if (g != null) return g;
            }
            return null;
        }
    }
}
