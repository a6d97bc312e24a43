// Stand-in for Unity's script messages: Awake/OnEnable/Start/Update/... found by name, and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Behaviours that have had Awake and are not destroyed, in Awake order.</summary>
        internal static readonly List<Behaviour> s_Live = new List<Behaviour>();
        static readonly List<(Object obj, double due)> s_Destroys = new List<(Object, double)>();

        /// <summary>The most-derived method of that name and parameter count, private ones too.</summary>
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                    foreach (var mi in t.GetMethods(Flags))
                        if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition) { m = mi; break; }
                s_Methods[key] = m;
                return m;
            }
        }

        /// <summary>Calls the message on the component if it has it; an exception is logged, not thrown.</summary>
        internal static void Send(Component c, string name, params object[] args)
        {
            var m = Find(c.GetType(), name, args.Length);
            if (m == null) return;
            try { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Awake (once) then OnEnable, if the behaviour's object is active in a scene.</summary>
        internal static void Wake(Behaviour b)
        {
            var go = b.m_GameObject;
            if (b.m_Destroyed || go == null || go.IsAsset || !go.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                s_Live.Add(b);
                Send(b, "Awake");
            }
            if (b.enabled && !b.m_OnEnableCalled && !b.m_Destroyed && go.activeInHierarchy)
            {
                b.m_OnEnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        /// <summary>Brings one behaviour in line with its object's activity and its enabled flag.</summary>
        internal static void RefreshOne(Behaviour b, bool objectChanged)
        {
            var go = b.m_GameObject;
            if (go.IsAsset || b.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            if (active) Wake(b);
            if ((!active || !b.enabled) && b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Send(b, "OnDisable");
            }
            if (!active && objectChanged && b is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        /// <summary>Runs OnEnable/OnDisable (and first Awake) down the hierarchy after an activity change.</summary>
        internal static void Refresh(GameObject go)
        {
            if (go.IsAsset || go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour b) RefreshOne(b, true);
            foreach (var t in go.transform.m_Children.ToArray()) Refresh(t.gameObject);
        }

        // ---- frame phases ----
        static bool s_Hooked;

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            PlayerLoop.OnFixedUpdate += () => RunMessage("FixedUpdate", true);
            PlayerLoop.OnUpdate += () => RunMessage("Update", true);
            PlayerLoop.OnCoroutines += Coroutines.RunFrame;
            PlayerLoop.OnLateUpdate += () => RunMessage("LateUpdate", false);
            PlayerLoop.OnEndOfFrame += EndOfFrame;
            PlayerLoop.OnPosted += MainThreadContext.RunPosted;
        }

        static void RunMessage(string name, bool starts)
        {
            s_Live.RemoveAll(b => b.m_Destroyed);
            var snapshot = s_Live.ToArray();
            if (starts)
                foreach (var b in snapshot)
                    if (b.m_OnEnableCalled && !b.m_Started && !b.m_Destroyed)
                    {
                        b.m_Started = true;
                        var m = Find(b.GetType(), "Start", 0);
                        if (m != null && m.ReturnType == typeof(System.Collections.IEnumerator) && b is MonoBehaviour mb)
                        {
                            try { mb.StartCoroutine((System.Collections.IEnumerator)m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null)); }
                            catch (Exception e) { Debug.LogException(e); }
                        }
                        else Send(b, "Start");
                    }
            foreach (var b in snapshot)
                if (b.m_OnEnableCalled && b.m_Started && !b.m_Destroyed) Send(b, name);
        }

        static void EndOfFrame()
        {
            Coroutines.RunEndOfFrame();
            for (int guard = 0; guard < 100 && s_Destroys.Count > 0; guard++)
            {
                var now = new List<Object>();
                for (int i = 0; i < s_Destroys.Count; i++)
                    if (s_Destroys[i].due <= Time.s_Time + 1e-9) { now.Add(s_Destroys[i].obj); s_Destroys.RemoveAt(i--); }
                if (now.Count == 0) break;
                foreach (var o in now) DestroyNow(o);
            }
            Application.FinishQuit();
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float delay) => s_Destroys.Add((obj, Time.s_Time + Math.Max(0f, delay)));

        static readonly HashSet<Object> s_Destroying = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed || !s_Destroying.Add(obj)) return;
            try { DestroyCore(obj); }
            finally { s_Destroying.Remove(obj); }
        }

        /// <summary>
        /// Here an object that is neither a GameObject nor a Component is only flagged as
        /// destroyed, with no OnDisable or OnDestroy message. Unity sends both messages to a
        /// ScriptableObject it destroys.
        /// </summary>
        static void DestroyCore(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is Behaviour b && b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                        if (c is Behaviour b && b.m_Awoken && !b.m_Destroyed) Send(b, "OnDestroy");
                go.transform.Detach();
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components) Kill(c);
                    g.m_Destroyed = true;
                }
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component comp)
            {
                if (comp is Behaviour b)
                {
                    if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Send(b, "OnDisable"); }
                    if (b.m_Awoken) Send(b, "OnDestroy");
                }
                comp.m_GameObject?.m_Components.Remove(comp);
                Kill(comp);
            }
            else obj.m_Destroyed = true;
        }

        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Coroutines.CancelInvokes(mb); }
        }

        internal static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var t in go.transform.m_Children) Subtree(t.gameObject, into);
        }

        /// <summary>Sends a message to every behaviour of the object (disabled ones too, like Unity's trigger messages).</summary>
        internal static void SendToObject(GameObject go, string name, params object[] args)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed) Send(c, name, args);
        }

        /// <summary>Sends a message to every live behaviour of the scene.</summary>
        internal static void Broadcast(string name, params object[] args)
        {
            foreach (var b in s_Live.ToArray())
                if (!b.m_Destroyed && b is MonoBehaviour) Send(b, name, args);
        }

        internal static void Reset()
        {
            foreach (var root in Transform.s_Roots.ToArray())
            {
                var all = new List<GameObject>();
                Subtree(root.gameObject, all);
                foreach (var g in all) { foreach (var c in g.m_Components) Kill(c); g.m_Destroyed = true; }
            }
            Transform.s_Roots.Clear();
            s_Live.Clear();
            s_Destroys.Clear();
        }
    }
}
