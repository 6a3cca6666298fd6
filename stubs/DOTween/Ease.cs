// Stand-in for DOTween (DG.Tweening): working replacement. The ease types and their curves
// (the standard Robert Penner formulas).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only these eases, unlike DOTween's Ease, which also has OutSine, OutQuad,
    /// InOutQuad, the Expo, Circ and Flash families and more; so the numeric values differ from
    /// DOTween's, e.g. InOutSine is 3 here and 4 there.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine, InOutSine,
        InQuad,
        InCubic, OutCubic, InOutCubic,
        OutQuart, InOutQuart,
        OutQuint,
        OutElastic,
        InBack, OutBack,
        OutBounce
    }
}

namespace DG.Tweening.Core.Easing
{
    internal static class EaseManager
    {
        const float Overshoot = 1.70158f;   // DOTween's default overshoot / amplitude
        const float Period = 0.3f;          // elastic period as a fraction of the duration
        const float HalfPi = MathF.PI / 2f;

        // Eased progress for normalized time t in [0, 1].
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * Pow(1f - t, 3);
                case Ease.OutQuart: return 1f - Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(1f - t, 4);
                case Ease.OutQuint: return 1f - Pow(1f - t, 5);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f; }
                case Ease.OutBounce: return OutBounce(t);
                default: return 1f - (1f - t) * (1f - t);   // DOTween's default (OutQuad)
            }
        }

        static float Pow(float x, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++) r *= x;
            return r;
        }

        static readonly float ElasticShift = Period / (2f * MathF.PI) * MathF.Asin(1f / Overshoot);

        static float OutElastic(float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            return Overshoot * MathF.Pow(2f, -10f * t) * MathF.Sin((t - ElasticShift) * (2f * MathF.PI) / Period) + 1f;
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
