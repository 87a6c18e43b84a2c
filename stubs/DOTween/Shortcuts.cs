// Working replacement for DOTween's shortcut extensions (DO* on components): each tween's target is the component it is
// called on, so DOKill and DOTween.Kill(component) reach it.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener On(Tweener t, object target) { t.target = target; return t; }

        /// <summary>Fades the alpha of the graphic's color.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration), target);
        }
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration), target);
        }
        /// <summary>Fades the volume.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.volume, v => target.volume = v, endValue, duration), target);
        }
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration), target);
        }
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return On(DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), endValue, duration), target);
        }
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return On(DOTween.To(() => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(snapping ? Mathf.RoundToInt(x) : x, target.anchoredPosition.y), endValue, duration), target);
        }
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return On(DOTween.To(() => target.position, v => target.position = Snap(v, snapping), endValue, duration), target);
        }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return On(DOTween.To(() => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration), target);
        }

        /// <summary>Kills the tweens on this component; complete first sets their end values.</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        static Vector2 Snap(Vector2 v, bool snapping) { return snapping ? new Vector2(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)) : v; }
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z)) : v; }
    }
}
