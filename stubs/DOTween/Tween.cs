// Stand-in for DOTween (DG.Tweening): working replacement. Tweens, tweeners and sequences,
// advanced by the engine's player loop through TweenManager.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Holds two of DOTween's four rotate modes; FastBeyond360 and WorldAxisAdd are absent, and
    /// LocalAxisAdd is 1 here, not 3 as in DOTween.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        internal object target;
        internal bool active = true;        // false once killed
        internal bool isPlaying = true;
        internal bool isIndependentUpdate;  // SetUpdate(true): runs on unscaled time
        internal bool isSequenced;          // nested in a Sequence, which drives it
        internal bool completed;
        internal Ease easeType;
        internal float elapsed;
        internal TweenCallback onComplete;

        internal Tween(Ease ease)
        {
            easeType = ease;
            TweenManager.Add(this);
        }

        // Length of the tween's own timeline in seconds.
        internal abstract float Length { get; }

        // Puts the tween at the given time of its own timeline (0..Length).
        internal abstract void Goto(float position);

        // True when the target (or the target of a nested tween still to play) was destroyed.
        internal virtual bool TargetDestroyed()
        {
            return IsDestroyed(target);
        }

        internal static bool IsDestroyed(object o)
        {
            UnityEngine.Object u = o as UnityEngine.Object;
            return u is object && u == null;
        }

        // One tick of a root tween.
        internal void Advance(float dt)
        {
            // Runs a single pass with no delay, loops or per-tween time scale, all of which
            // DOTween tweens support.
            elapsed += dt;
            if (elapsed > Length) elapsed = Length;
            Goto(elapsed);
            if (active && elapsed >= Length) Finish();
        }

        void Finish()
        {
            completed = true;
            TweenManager.Invoke(onComplete, this);
            Remove();
        }

        internal void DoKill(bool complete)
        {
            if (!active || isSequenced) return;
            if (complete && !completed)
            {
                elapsed = Length;
                if (!TweenManager.SafeGoto(this, Length) || !active) return;
                Finish();
                return;
            }
            Remove();
        }

        // Kills without callbacks.
        internal void Remove()
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
        }
    }

    public abstract class Tweener : Tween
    {
        internal float duration;
        internal bool startupDone;

        internal Tweener(object target, float duration) : base(Ease.Unset)
        {
            this.target = target;
            this.duration = duration < 0 ? 0 : duration;
        }

        internal override float Length { get { return duration; } }

        // Reads the start value; runs when the tween first plays.
        internal abstract void Startup();

        // Sets the target at eased progress t (1 = end).
        internal abstract void Apply(float t);

        internal override void Goto(float position)
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            Apply(position >= duration ? 1f : EaseManager.Evaluate(easeType, position / duration));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool done;
        }

        readonly List<Item> items = new List<Item>();
        float length;

        internal Sequence() : base(Ease.Linear) { }

        internal override float Length { get { return length; } }

        internal void AddTween(Tween t)
        {
            if (t == null || !t.active || t.isSequenced || t == this) return;
            t.isSequenced = true;
            TweenManager.Remove(t);
            items.Add(new Item { at = length, tween = t });
            length += t.Length;
        }

        internal void AddCallback(TweenCallback callback)
        {
            if (callback != null) items.Add(new Item { at = length, callback = callback });
        }

        internal override void Goto(float position)
        {
            float p = position >= length ? length : length * EaseManager.Evaluate(easeType, position / length);
            if (p > length) p = length;
            if (p < 0) p = 0;
            for (int i = 0; i < items.Count; i++)
            {
                Item it = items[i];
                if (it.done || p < it.at) continue;
                if (it.callback != null)
                {
                    it.done = true;
                    TweenManager.Invoke(it.callback, this);
                }
                else
                {
                    float local = p - it.at;
                    it.tween.Goto(local);
                    if (local >= it.tween.Length)
                    {
                        it.done = true;
                        it.tween.completed = true;
                        TweenManager.Invoke(it.tween.onComplete, it.tween);
                        it.tween.active = false;
                    }
                }
                if (!active) return;
            }
        }

        internal override bool TargetDestroyed()
        {
            if (IsDestroyed(target)) return true;
            foreach (Item it in items)
                if (!it.done && it.tween != null && it.tween.TargetDestroyed()) return true;
            return false;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        /// <summary>
        /// DOTween's TweenerCore exposes getter, setter, start and end values and plugOptions as
        /// public fields. Here they are private, and each value comes from the evaluate delegate
        /// rather than a plugin.
        /// </summary>
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> evaluate;  // (start, end, eased t) -> value
        T1 startValue;

        internal TweenerCore(object target, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Func<T1, T2, float, T1> evaluate) : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.evaluate = evaluate;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float t)
        {
            setter(evaluate(startValue, endValue, t));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// These are empty marker types, whereas DOTween's options hold settings such as snapping and
    /// axis constraint. In this stub those settings live in each tween's evaluate function.
    /// </summary>
    public interface IPlugOptions { }
    public struct FloatOptions : IPlugOptions { }
    public struct VectorOptions : IPlugOptions { }
    public struct ColorOptions : IPlugOptions { }
    public struct QuaternionOptions : IPlugOptions { }
    public struct NoOptions : IPlugOptions { }
}
