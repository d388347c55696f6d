// Stand-in for DOTween: the DOTween entry points, the shared tween list and the component that advances it each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    // Unset (what a serialized field holds before it is set) plays as the default, OutQuad.
    public enum Ease { Unset, Linear, InQuad, OutQuad, InCubic, InOutCubic, OutSine, InOutSine, InOutBounce }

    public enum LoopType { Restart, Incremental }

    public enum UpdateType { Normal }

    public enum RotateMode { Fast }

    public static class DOTween
    {
        private static readonly List<Tween> _Tweens = new List<Tween>();
        // UpdateAll's copy of _Tweens, kept to spare a new array each frame; callbacks may add and remove tweens meanwhile.
        private static readonly List<Tween> _Updating = new List<Tween>();
        private static DOTweenComponent _Driver;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        // Kills the running tweens started on target (not those nested in a sequence); complete first jumps them to their end.
        public static int Kill(object target, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in _Tweens.ToArray())
            {
                if (t.active && t.target == target)
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        private static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return Add(new Tweener(duration, () => { from = getter(); }, k => setter(lerp(from, endValue, k))));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_Driver == null)
            {
                // First use, or the old driver went with the world (EngineHost.ResetWorld): the old tweens go too.
                _Tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _Driver = go.AddComponent<DOTweenComponent>();
            }
            tween.createdFrame = Time.frameCount;
            _Tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _Tweens.Remove(tween);
        }

        internal static void UpdateAll()
        {
            _Tweens.RemoveAll(t => !t.active);
            _Updating.Clear();
            _Updating.AddRange(_Tweens);
            foreach (Tween t in _Updating)
            {
                // Tweens start on the frame after the one that made them.
                if (!t.active || !t.playing || t.createdFrame == Time.frameCount)
                {
                    continue;
                }
                UnityEngine.Object uo = t.target as UnityEngine.Object;
                if ((object)uo != null && uo == null)
                {
                    t.active = false;
                    continue;
                }
                try
                {
                    t.Update(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                    if (t.complete && t.active)
                    {
                        t.DoKill(false);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed after an error in it or its callback: " + e);
                    t.DoKill(false);
                }
            }
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.UpdateAll();
        }
    }

    internal static class Eases
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) * 0.5f;
                case Ease.OutSine:
                    return Mathf.Sin(t * Mathf.PI * 0.5f);
                case Ease.InOutSine:
                    return (1f - Mathf.Cos(t * Mathf.PI)) * 0.5f;
                case Ease.InOutBounce:
                    return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) * 0.5f : (1f + OutBounce(2f * t - 1f)) * 0.5f;
                default:
                    return t * (2f - t);
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
