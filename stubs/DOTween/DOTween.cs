// Stand-in for DOTween (DG.Tweening): working replacement. The DOTween entry points and the
// manager that ticks every live tween after the engine's Update.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(null, getter, setter, endValue, duration,
                (s, e, t) => s + (e - s) * t);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            // Every tween in this stub advances once per frame, after the engine's Update, by
            // scaled or unscaled time. DOTween itself ticks from its own hidden DOTweenComponent
            // and can also run tweens in LateUpdate or FixedUpdate.
            EngineHost.AfterUpdate += Update;
            EngineHost.AfterReset += Clear;
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        static void Clear()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
        }

        static void Update()
        {
            if (tweens.Count == 0) return;
            float dt = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.isSequenced) continue;
                if (t.TargetDestroyed())
                {
                    t.Remove();
                    continue;
                }
                if (!t.isPlaying) continue;
                try
                {
                    t.Advance(t.isIndependentUpdate ? unscaled : dt);
                }
                catch (Exception e)
                {
                    Fail(t, e);
                }
            }
        }

        // Moves a tween outside the tick (Kill(true)); false if its target failed.
        internal static bool SafeGoto(Tween t, float position)
        {
            try
            {
                t.Goto(position);
                return true;
            }
            catch (Exception e)
            {
                Fail(t, e);
                return false;
            }
        }

        // As DOTween's safe mode: a tween whose target fails is killed with a warning.
        static void Fail(Tween t, Exception e)
        {
            Debug.LogWarning("DOTween: a tween's target failed and the tween was killed: " + e.Message);
            t.Remove();
        }

        // As DOTween's safe mode: an error inside a callback is logged and does not stop the tweens.
        internal static void Invoke(TweenCallback callback, Tween t)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            if (target == null) return 0;
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.isSequenced || !ReferenceEquals(t.target, target)) continue;
                action(t);
                n++;
            }
            return n;
        }
    }
}
