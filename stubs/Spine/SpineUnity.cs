// Stand-in for Spine's Unity components: SkeletonDataAsset, SkeletonGraphic and SkeletonAnimation, advanced each frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>A blank skeleton asset. Its body may list animations as `name seconds` lines, or give one number:
    /// the duration of every other animation name (1 s when none is given).</summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
        internal float defaultDuration = 1f;
        internal readonly List<(string name, float duration)> animations = new List<(string, float)>();

        /// <summary>
        /// Spine-unity parses exported skeleton JSON or binary. Here each line is plain text, and a
        /// name with no number is stored with -1, which later stands for the default duration.
        /// </summary>
        internal void Read(IEnumerable<string> lines)
        {
            foreach (var raw in lines)
            {
                var l = raw.Trim();
                int sp = l.LastIndexOf(' ');
                if (float.TryParse(l, NumberStyles.Float, CultureInfo.InvariantCulture, out float all)) defaultDuration = all;
                else if (sp > 0 && float.TryParse(l.Substring(sp + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float d)) animations.Add((l.Substring(0, sp).Trim(), d));
                else if (l.Length > 0) animations.Add((l, -1f));
            }
        }

        /// <summary>New skeleton data from this asset (each skeleton keeps its own).</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            // Spine-unity caches one SkeletonData per asset. This builds a new one on every call,
            // so animations that one skeleton adds through FindAnimation stay in its own data.
            var data = new SkeletonData(defaultDuration);
            foreach (var (name, duration) in animations)
                data.Animations.Add(new Animation(name, duration < 0f ? defaultDuration : duration));
            return data;
        }
    }

    /// <summary>The skeleton state one component drives: made from its asset (or a placeholder) when first needed.</summary>
    internal sealed class SpineRuntime
    {
        static readonly List<Behaviour> s_Live = new List<Behaviour>();
        static bool s_Hooked;

        public SkeletonData data;
        public AnimationState state;

        internal static SpineRuntime Make(Behaviour owner, SkeletonDataAsset asset)
        {
            if (!s_Hooked) { s_Hooked = true; PlayerLoop.OnAnimations += Tick; }
            if (!s_Live.Contains(owner)) s_Live.Add(owner);
            var data = asset != null ? asset.GetSkeletonData(false) : new SkeletonData(1f);
            return new SpineRuntime { data = data, state = new AnimationState(data) };
        }

        static void Tick()
        {
            s_Live.RemoveAll(b => b == null);
            float dt = Time.deltaTime;
            foreach (var b in s_Live.ToArray())
            {
                if (!b.isActiveAndEnabled) continue;
                if (b is SkeletonGraphic g) g.runtime?.state.Update(dt * g.timeScale);
                else if (b is SkeletonAnimation a) a.runtime?.state.Update(dt * a.timeScale);
            }
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public float timeScale = 1f;
        [NonSerialized] internal SpineRuntime runtime;

        public SkeletonData SkeletonData => Runtime.data;
        public AnimationState AnimationState => Runtime.state;

        SpineRuntime Runtime => runtime ??= SpineRuntime.Make(this, skeletonDataAsset);

        public void Initialize(bool overwrite)
        {
            if (overwrite || runtime == null) runtime = SpineRuntime.Make(this, skeletonDataAsset);
        }

        public void Clear() => runtime = null;
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        [NonSerialized] internal SpineRuntime runtime;

        public AnimationState AnimationState => (runtime ??= SpineRuntime.Make(this, skeletonDataAsset)).state;
    }
}
