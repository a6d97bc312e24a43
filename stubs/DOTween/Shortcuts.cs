// Stand-in for DOTween's shortcut extensions on Transform and the UI module (DOColor, DOFillAmount, DOSizeDelta).
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using VectorTweener = DG.Tweening.Core.TweenerCore<UnityEngine.Vector3, UnityEngine.Vector3, DG.Tweening.Plugins.Options.VectorOptions>;

namespace DG.Tweening
{
    /// <summary>
    /// These shortcuts ignore their snapping arguments, so values always move smoothly; DOTween
    /// rounds them to whole numbers when snapping is true.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static VectorTweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new(target, duration, () => { var a = target.position; return f => target.position = V3.Lerp(a, endValue, f); });

        public static VectorTweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new(target, duration, () => { var a = target.localPosition; return f => target.localPosition = V3.Lerp(a, endValue, f); });

        public static VectorTweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            new(target, duration, () =>
            {
                float a = target.localPosition.x;
                return f => { var p = target.localPosition; target.localPosition = new Vector3(a + (endValue - a) * f, p.y, p.z); };
            });

        public static VectorTweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new(target, duration, () =>
            {
                float a = target.localPosition.y;
                return f => { var p = target.localPosition; target.localPosition = new Vector3(p.x, a + (endValue - a) * f, p.z); };
            });

        /// <summary>Rotates the local Euler angles; Fast takes the short way on each axis, FastBeyond360 goes the full way.</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new(target, duration, () =>
            {
                var a = target.localEulerAngles;
                // Any mode other than Fast lerps straight to endValue as absolute angles, so
                // LocalAxisAdd and WorldAxisAdd set the angles here, where DOTween adds endValue
                // to the current rotation.
                var b = mode == RotateMode.Fast ? new Vector3(a.x + Delta(a.x, endValue.x), a.y + Delta(a.y, endValue.y), a.z + Delta(a.z, endValue.z)) : endValue;
                return f => target.localEulerAngles = V3.Lerp(a, b, f);
            });

        public static VectorTweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new(target, duration, () => { var a = target.localScale; return f => target.localScale = V3.Lerp(a, endValue, f); });

        /// <summary>Swings the local position around its start, fading out, and ends at the start.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                var a = target.localPosition;
                // Elasticity is ignored here, unlike DOTween: the swing is a sine of vibrato
                // half-waves shrinking linearly to zero.
                return f => target.localPosition = V3.Add(a, punch, (float)Math.Sin(f * Math.PI * Math.Max(vibrato, 1)) * (1f - f));
            }).SetEase(Ease.Linear);

        /// <summary>Shakes the local position around its start within the strength, and ends at the start.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            new Tweener(target, duration, () =>
            {
                var a = target.localPosition;
                return f =>
                {
                    // Randomness is ignored: fixed sine and cosine waves give the same path on
                    // every call, unlike DOTween's random shake directions.
                    float k = f >= 1f ? 0f : fadeOut ? 1f - f : 1f, w = f * vibrato * 2f * (float)Math.PI;
                    target.localPosition = new Vector3(a.x + strength.x * k * (float)Math.Sin(w), a.y + strength.y * k * (float)Math.Cos(w * 1.3f), a.z + strength.z * k * (float)Math.Sin(w * 0.7f));
                };
            }).SetEase(Ease.Linear);

        /// <summary>Kills the tweens of this target; with <paramref name="complete"/> they first jump to the end.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillWhere(t => ReferenceEquals(t.target, target), complete);

        /// <summary>Sends the tweens of this target to their end (OnComplete fires) and kills them; endless loops are left running.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.CompleteWhere(t => ReferenceEquals(t.target, target));

        static float Delta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration) =>
            new(target, duration, () =>
            {
                var a = target.color;
                return f => target.color = new Color(a.r + (endValue.r - a.r) * f, a.g + (endValue.g - a.g) * f, a.b + (endValue.b - a.b) * f, a.a + (endValue.a - a.a) * f);
            });

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Math.Clamp(endValue, 0f, 1f);
            return new(target, duration, () => { float a = target.fillAmount; return f => target.fillAmount = a + (endValue - a) * f; });
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new(target, duration, () =>
            {
                var a = target.sizeDelta;
                return f => target.sizeDelta = new Vector2(a.x + (endValue.x - a.x) * f, a.y + (endValue.y - a.y) * f);
            });
    }

    static class V3
    {
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f) => new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
        internal static Vector3 Add(Vector3 a, Vector3 d, float k) => new Vector3(a.x + d.x * k, a.y + d.y * k, a.z + d.z * k);
    }
}
