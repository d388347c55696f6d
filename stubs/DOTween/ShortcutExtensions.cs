// Stand-in for DOTween's shortcut extensions (DOFade, DOColor, DOLocalMove, DOShakePosition, DOKill, ...) on the types the game tweens.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);
        }

        // Image and Text.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.To(() => target.volume, v => target.volume = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return DOTween.To(() => target.GetColor(property), c => target.SetColor(property, c), endValue, duration).SetTarget(target);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.To(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration).SetTarget(target);
        }

        // snapping (rounding to whole units) is not done here or in DOLocalMoveY: the callers pass false.
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition, p => target.localPosition = p, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOLocalMoveAxis(target, 0, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOLocalMoveAxis(target, 1, endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return DOLocalMoveAxis(target, 2, endValue, duration);
        }

        // Fast: each Euler angle takes the short way round (an exact half turn keeps the sign it was given).
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero;
            Vector3 change = Vector3.zero;
            Tweener t = new Tweener(duration, () =>
            {
                from = target.localEulerAngles;
                change = new Vector3(ShortAngle(endValue.x - from.x), ShortAngle(endValue.y - from.y), ShortAngle(endValue.z - from.z));
            }, k => target.localEulerAngles = from + change * k);
            return DOTween.Add(t).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, s => target.localScale = s, endValue, duration).SetTarget(target);
        }

        // Shakes localPosition: vibrato shakes a second to random offsets up to strength that die down to the start.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato = 10)
        {
            Vector3 origin = Vector3.zero;
            Vector3[] points = null;
            Tweener t = new Tweener(duration, () =>
            {
                origin = target.localPosition;
                int n = Mathf.Max(2, (int)(vibrato * duration));
                points = new Vector3[n + 1];
                for (int i = 1; i < n; i++)
                {
                    Vector3 dir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
                    points[i] = dir * strength * (1f - (float)i / n);
                }
            }, k =>
            {
                float f = Mathf.Clamp01(k) * (points.Length - 1);
                int i = Mathf.Min((int)f, points.Length - 2);
                target.localPosition = origin + Vector3.Lerp(points[i], points[i + 1], f - i);
            });
            t.ease = Ease.Linear;
            return DOTween.Add(t).SetTarget(target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition.y, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = v;
                target.anchoredPosition = p;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.sizeDelta, s => target.sizeDelta = s, endValue, duration).SetTarget(target);
        }

        // Kills the tweens started on this target; complete jumps them to their end first.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // Tweens one axis (0 x, 1 y, 2 z) of localPosition, leaving the others as they are each frame.
        private static Tweener DOLocalMoveAxis(Transform target, int axis, float endValue, float duration)
        {
            return DOTween.To(() => target.localPosition[axis], v =>
            {
                Vector3 p = target.localPosition;
                p[axis] = v;
                target.localPosition = p;
            }, endValue, duration).SetTarget(target);
        }

        private static float ShortAngle(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }
    }
}
