// Stand-in for DOTween (DG.Tweening): working replacement. Tween settings and controls, and the
// Transform / Component shortcuts.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.AddTween(t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active) s.AddCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // complete = true sets the end state and fires OnComplete before killing.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) t.DoKill(complete);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.isPlaying = true;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenMath.Vector3Tween(target, () => target.position, x => target.position = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenMath.Vector3Tween(target, () => target.localPosition, x => target.localPosition = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenMath.Vector3Tween(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Goes to scale + punch, then swings back and forth around the start (the backswing scaled by
        // elasticity) with a decaying amplitude, and ends at the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Math.Max(1, (int)(vibrato * duration));
            if (elasticity < 0f) elasticity = 0f;
            if (elasticity > 1f) elasticity = 1f;
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale, x => target.localScale = x,
                punch, duration, (s, p, t) => TweenMath.Add(s, TweenMath.Scale(p, TweenMath.Punch(t, swings, elasticity))));
        }

        /// <summary>
        /// randomness is ignored here and in DOShakeRotation and DOShakeScale: ShakePoint places
        /// the points by a fixed sine and cosine pattern, so every shake with the same duration,
        /// strength and vibrato takes the same path, unlike DOTween, which turns each shake
        /// direction by a random angle of up to randomness degrees.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int steps = Math.Max(2, (int)(vibrato * duration));
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, x => target.localPosition = x,
                strength, duration, (s, str, t) => TweenMath.Snap(TweenMath.Add(s, TweenMath.Shake(str, t, steps, fadeOut)), snapping));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            int steps = Math.Max(2, (int)(vibrato * duration));
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localEulerAngles,
                x => target.localRotation = Quaternion.Euler(x),
                strength, duration, (s, str, t) => TweenMath.Add(s, TweenMath.Shake(str, t, steps, fadeOut)));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            int steps = Math.Max(2, (int)(vibrato * duration));
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale, x => target.localScale = x,
                strength, duration, (s, str, t) => TweenMath.Add(s, TweenMath.Shake(str, t, steps, fadeOut)));
        }

        // Fast: the shortest way to the end rotation. LocalAxisAdd: adds endValue (euler degrees, may
        // pass 360) around the transform's own axes.
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            Func<Quaternion, Vector3, float, Quaternion> evaluate;
            // Every mode but LocalAxisAdd is treated here as Fast, a slerp by the shortest way; in
            // DOTween, FastBeyond360 turns through the full angle asked, past 360, and
            // WorldAxisAdd adds the rotation around the world axes.
            if (mode == RotateMode.LocalAxisAdd)
                evaluate = (s, e, t) => s * Quaternion.Euler(TweenMath.Scale(e, t));
            else
                evaluate = (s, e, t) => Quaternion.Slerp(s, Quaternion.Euler(e), t);
            return new TweenerCore<Quaternion, Vector3, QuaternionOptions>(target, () => target.rotation, x => target.rotation = x,
                endValue, duration, evaluate);
        }

        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return new TweenerCore<Quaternion, Quaternion, NoOptions>(target, () => target.rotation, x => target.rotation = x,
                endValue, duration, (s, e, t) => Quaternion.Slerp(s, e, t));
        }

        // Moves to endValue while hopping numJumps times jumpPower high; the sequence's ease applies
        // to the whole jump.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            return TweenMath.Jump(target, () => target.position, x => target.position = x, endValue, jumpPower, numJumps, duration, false);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.ForTarget(target, t => t.DoKill(complete));
        }

        public static int DOPause(this Component target)
        {
            return TweenManager.ForTarget(target, t => t.isPlaying = false);
        }

        public static int DOPlay(this Component target)
        {
            return TweenManager.ForTarget(target, t => t.isPlaying = true);
        }
    }

    internal static class TweenMath
    {
        internal static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        internal static Vector3 Scale(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }

        internal static Vector2 Snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : v;
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3Tween(object target, DOGetter<Vector3> getter,
            DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration, (s, e, t) => Lerp(s, e, t));
        }

        internal static TweenerCore<Color, Color, ColorOptions> ColorTween(object target, DOGetter<Color> getter,
            DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, getter, setter, endValue, duration, (s, e, t) => Lerp(s, e, t));
        }

        // Tweens only the alpha of a colour, leaving the rest as the target has it at each step.
        internal static TweenerCore<Color, Color, ColorOptions> FadeTween(object target, DOGetter<Color> getter,
            DOSetter<Color> setter, float endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(target, getter, x =>
            {
                Color c = getter();
                c.a = x.a;
                setter(c);
            }, new Color(0f, 0f, 0f, endValue), duration, (s, e, t) => new Color(s.r, s.g, s.b, s.a + (e.a - s.a) * t));
        }

        internal static TweenerCore<float, float, FloatOptions> FloatTween(object target, DOGetter<float> getter,
            DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(target, getter, setter, endValue, duration, (s, e, t) => s + (e - s) * t);
        }

        // Punch factor at time t: half swings of decaying height, the first one full towards the
        // punch, the others alternating sides; 0 at both ends.
        internal static float Punch(float t, int swings, float elasticity)
        {
            if (t <= 0f || t >= 1f) return 0f;
            float x = t * swings;
            int k = (int)x;
            float height = (float)(swings - k) / swings;
            float side = k % 2 == 0 ? 1f : -elasticity;
            return side * height * MathF.Sin(MathF.PI * (x - k));
        }

        // Shake offset at time t: straight moves between fixed points spread around the start,
        // shrinking to nothing at the end when fadeOut; 0 at both ends.
        internal static Vector3 Shake(Vector3 strength, float t, int steps, bool fadeOut)
        {
            if (t <= 0f || t >= 1f) return new Vector3(0f, 0f, 0f);
            float x = t * steps;
            int k = (int)x;
            return Lerp(ShakePoint(strength, k, steps, fadeOut), ShakePoint(strength, k + 1, steps, fadeOut), x - k);
        }

        static Vector3 ShakePoint(Vector3 strength, int k, int steps, bool fadeOut)
        {
            if (k <= 0 || k >= steps) return new Vector3(0f, 0f, 0f);
            float f = fadeOut ? (float)(steps - k) / steps : 1f;
            return new Vector3(strength.x * f * MathF.Sin(2.4f * k), strength.y * f * MathF.Cos(2.4f * k),
                strength.z * f * MathF.Sin(1.3f * k + 0.5f));
        }

        // A jump: the horizontal path is linear in time; each hop is a parabola jumpPower high.
        internal static Sequence Jump(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue,
            float jumpPower, int numJumps, float duration, bool snapping)
        {
            if (numJumps < 1) numJumps = 1;
            var hop = new TweenerCore<Vector3, Vector3, VectorOptions>(target, getter, setter, endValue, duration, (s, e, t) =>
            {
                float x = t * numJumps;
                float u = x - (int)x;
                if (t >= 1f) u = 0f;
                Vector3 v = Lerp(s, e, t);
                v.y += jumpPower * 4f * u * (1f - u);
                return Snap(v, snapping);
            });
            hop.easeType = Ease.Linear;
            Sequence seq = DOTween.Sequence();
            seq.target = target;
            seq.AddTween(hop);
            return seq;
        }
    }
}
