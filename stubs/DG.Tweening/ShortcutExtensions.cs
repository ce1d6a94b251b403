// Stand-in for DOTween's shortcuts (DOScale, DOMove, DOFade): written from this game's callers.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return new Tween(target, duration, () => start = target.localScale,
                t => target.localScale = Vector3.LerpUnclamped(start, endValue, t));
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return new Tween(target, duration, () => start = target.position,
                t => target.position = Vector3.LerpUnclamped(start, endValue, t));
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var start = 0f;
            return new Tween(target, duration, () => start = target.alpha,
                t => target.alpha = start + (endValue - start) * t);
        }
    }
}
