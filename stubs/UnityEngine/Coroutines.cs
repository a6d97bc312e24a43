// Stand-in for Unity's coroutines, yield instructions, AsyncOperation and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Base of asynchronous operations; the part of the stand-in that runs it calls Complete.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        Action<AsyncOperation> m_Completed;

        public virtual bool isDone => m_IsDone;
        public virtual float progress => m_IsDone ? 1f : m_Progress;
        /// <summary>
        /// No code in this class reads this flag. In Unity, setting it to false holds a scene load
        /// at progress 0.9 with isDone false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value?.Invoke(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            m_Progress = 1f;
            var c = m_Completed;
            m_Completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal double m_Until;
        internal int m_Frame;
        internal bool m_Done;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double due, int frame)> s_Invokes = new List<(MonoBehaviour, string, double, int)>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_All.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.m_Done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            c.m_Frame = Time.frameCount;
            c.m_Wait = y;
            if (y is WaitForSeconds w) c.m_Until = Time.s_Time + w.m_Seconds;
            else if (y is IEnumerator e)
                c.m_Wait = c.m_Owner.m_Destroyed ? null : Start(c.m_Owner, e);
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.m_Frame) return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.s_Time + 1e-9 >= c.m_Until;
                case WaitForEndOfFrame _: return false;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_All.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var c in s_All.ToArray())
                if (c.m_Owner == (object)owner && c.m_Routine == routine) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = s_All.Count - 1; i >= 0; i--)
                if (ReferenceEquals(s_All[i].m_Owner, owner)) { s_All[i].m_Done = true; s_All.RemoveAt(i); }
        }

        /// <summary>Coroutine phase: resumes every coroutine whose wait is over, then due Invoke calls.</summary>
        internal static void RunFrame()
        {
            foreach (var c in s_All.ToArray())
                if (!c.m_Done && Ready(c)) Step(c);
            for (int i = 0; i < s_Invokes.Count; i++)
            {
                var inv = s_Invokes[i];
                if (inv.owner.m_Destroyed) { s_Invokes.RemoveAt(i--); continue; }
                if (inv.due > Time.s_Time + 1e-9 || inv.frame >= Time.frameCount) continue;
                s_Invokes.RemoveAt(i--);
                Lifecycle.Send(inv.owner, inv.method);
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (var c in s_All.ToArray())
                if (!c.m_Done && c.m_Wait is WaitForEndOfFrame) Step(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            s_Invokes.Add((owner, method, Time.s_Time + Math.Max(0f, time), Time.frameCount));

        internal static void CancelInvokes(MonoBehaviour owner) => s_Invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));

        internal static void Reset()
        {
            foreach (var c in s_All) c.m_Done = true;
            s_All.Clear();
            s_Invokes.Clear();
        }
    }
}
