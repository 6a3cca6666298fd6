// Stand-in for DOTween (DG.Tweening modules): working replacement. Shortcuts for Rigidbody2D,
// SpriteRenderer, UI (RectTransform, Graphic, CanvasGroup) and AudioSource.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModulePhysics2D
    {
        // Moves through the body's MovePosition, as a kinematic move.
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOMove(this Rigidbody2D target, Vector2 endValue, float duration,
            bool snapping = false)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.position, x => target.MovePosition(x),
                endValue, duration, (s, e, t) => TweenMath.Snap(TweenMath.Lerp(s, e, t), snapping));
        }

        public static Sequence DOJump(this Rigidbody2D target, Vector2 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            return TweenMath.Jump(target, () => { Vector2 p = target.position; return new Vector3(p.x, p.y, 0f); },
                x => target.MovePosition(new Vector2(x.x, x.y)), new Vector3(endValue.x, endValue.y, 0f),
                jumpPower, numJumps, duration, snapping);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return TweenMath.ColorTween(target, () => target.color, x => target.color = x, endValue, duration);
        }
    }

    public static class DOTweenModuleUI
    {
        /// <summary>
        /// Takes no snapping argument, unlike DOTween's DOAnchorPosX and DOSizeDelta, which accept
        /// one.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, x =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = x.x;
                target.anchoredPosition = p;
            }, new Vector2(endValue, 0f), duration, (s, e, t) => new Vector2(s.x + (e.x - s.x) * t, s.y));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.sizeDelta, x => target.sizeDelta = x,
                endValue, duration, (s, e, t) => TweenMath.Lerp(s, e, t));
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenMath.ColorTween(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return TweenMath.FadeTween(target, () => target.color, x => target.color = x, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenMath.FloatTween(target, () => target.alpha, x => target.alpha = x, endValue, duration);
        }
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
        {
            if (endValue < 0f) endValue = 0f;
            else if (endValue > 1f) endValue = 1f;
            return TweenMath.FloatTween(target, () => target.volume, x => target.volume = x, endValue, duration);
        }

        public static TweenerCore<float, float, FloatOptions> DOPitch(this AudioSource target, float endValue, float duration)
        {
            return TweenMath.FloatTween(target, () => target.pitch, x => target.pitch = x, endValue, duration);
        }
    }
}
