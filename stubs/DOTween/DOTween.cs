// Stand-in for DOTween (DG.Tweening): tweens and sequences that interpolate over frame time and fire their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only six of DOTween's ease types exist in this stub, and RotateMode lacks DOTween's
    /// WorldAxisAdd and LocalAxisAdd modes.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InOutQuart, InOutElastic }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public abstract class Tween
    {
        internal object id, target;
        internal float delay, duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate, onComplete;
        internal bool active = true, started, completed;

        /// <summary>Time from creation to the end, delay included; infinite with endless loops.</summary>
        internal float Length => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        /// <summary>Goes to <paramref name="t"/> seconds after creation: starts after the delay, applies the value of
        /// the current loop and fires OnUpdate, then OnComplete once the end is reached.</summary>
        internal void Goto(float t)
        {
            if (t < delay) return;
            if (!started) { started = true; Begin(); }
            float p = t - delay, f;
            int loop;
            bool end = loops >= 0 && p >= duration * loops - 1e-4f;
            if (end) { loop = Math.Max(loops - 1, 0); f = 1f; }
            else if (duration <= 0f) { loop = 0; f = 1f; }
            else { loop = (int)(p / duration); f = (p - loop * duration) / duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            Apply(loop, f);
            DOTween.Fire(onUpdate);
            if (end && !completed) { completed = true; DOTween.Fire(onComplete); }
        }

        internal virtual void Begin() { }
        internal abstract void Apply(int loop, float f);
    }

    /// <summary>A tween of one value: the start is read when it starts, then each step sets the eased value.</summary>
    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> set;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            DOTween.Add(this);
        }

        internal override void Begin() => set = setup();

        internal override void Apply(int loop, float f)
        {
            if (!TargetGone) set(Eval(ease, f));
        }

        static float Eval(Ease e, float t)
        {
            switch (e)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (float)Math.Pow(1f - t, 4);
                // InOutElastic falls through to this linear case in the stub, so such a tween
                // moves straight to its end value, whereas DOTween's InOutElastic oscillates and
                // overshoots near both the start and the end.
                default: return t;
            }
        }
    }

    /// <summary>Tweens and callbacks placed on one timeline; loops restart the timeline.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback callback)> items = new List<(float, Tween, TweenCallback)>();
        internal float lastStart;
        float lastPos = -1f;
        int curLoop;

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        internal void Insert(float at, Tween t)
        {
            DOTween.Remove(t);
            items.Add((at, t, null));
            lastStart = at;
            duration = Math.Max(duration, at + t.Length);
        }

        internal void InsertCallback(float at, TweenCallback c)
        {
            items.Add((at, null, c));
            duration = Math.Max(duration, at);
        }

        internal override void Apply(int loop, float f)
        {
            if (loop != curLoop)
            {
                Run(duration);
                foreach (var i in items) if (i.tween != null) i.tween.completed = false;
                lastPos = -1f;
                curLoop = loop;
            }
            Run(f * duration);
        }

        void Run(float pos)
        {
            foreach (var (at, tween, callback) in items)
            {
                if (callback != null) { if (at > lastPos && at <= pos) DOTween.Fire(callback); continue; }
                float local = pos - at;
                if (local >= 0f && !tween.completed && !tween.TargetGone) tween.Goto(Math.Min(local, tween.Length));
            }
            lastPos = pos;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Active = new List<Tween>();

        static DOTween() { PlayerLoop.OnTweens += Update; }

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the tweens with this id or target; with <paramref name="complete"/> they first jump to the end.</summary>
        public static int Kill(object targetOrId, bool complete = false) =>
            KillWhere(t => Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId), complete);

        internal static void Add(Tween t) => s_Active.Add(t);
        internal static void Remove(Tween t) => s_Active.Remove(t);

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in s_Active.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone) { End(t, false); continue; }
                t.elapsed += dt;
                t.Goto(t.elapsed);
                if (t.completed) End(t, false);
            }
        }

        internal static int KillWhere(Predicate<Tween> match, bool complete)
        {
            int n = 0;
            foreach (var t in s_Active.ToArray())
                if (t.active && match(t)) { End(t, complete); n++; }
            return n;
        }

        internal static int CompleteWhere(Predicate<Tween> match)
        {
            int n = 0;
            foreach (var t in s_Active.ToArray())
                if (t.active && t.loops >= 0 && match(t)) { End(t, true); n++; }
            return n;
        }

        static void End(Tween t, bool complete)
        {
            if (complete && t.loops >= 0 && !t.completed) { t.elapsed = t.Length; t.Goto(t.Length); }
            t.active = false;
            s_Active.Remove(t);
        }

        /// <summary>Runs a tween callback; an error inside it is logged and the tweens go on.</summary>
        internal static void Fire(TweenCallback c)
        {
            if (c == null) return;
            try { c(); }
            catch (Exception e) { Debug.LogWarning("An error inside a tween callback was taken care of: " + e); }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetId<T>(this T t, object objectId) where T : Tween { t.id = objectId; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Insert(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Insert(s.lastStart, t); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.InsertCallback(s.duration, callback); return s; }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The typed tweener the shortcuts return.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore(object target, float duration, Func<Action<float>> setup) : base(target, duration, setup) { }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct FloatOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}
