// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents that really call their runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not part of the serialized event: a copied object gets none.
        [NonSerialized] List<Delegate> m_Calls;

        internal List<Delegate> Calls => m_Calls ??= new List<Delegate>();

        public void RemoveAllListeners() => Calls.Clear();

        /// <summary>The listeners as they are when the event fires (listeners may change them).</summary>
        internal Delegate[] Snapshot() => Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Calls.Add(call);
        public void Invoke() { foreach (UnityAction a in Snapshot()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Calls.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Snapshot()) a(arg0); }
    }
}
