// Replacement for DOTween (namespace DG.Tweening): tweens that really change their target over
// frames in scaled time, with ease, delay, loops, completion callbacks and Kill. Start values are
// read when the delay ends, as DOTween does; a tween whose target is destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Unset and the other values without a case of their own fall back to quadratic ease-out, the
    /// default ease in DOTween.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InOutSine,
        InOutCubic,
        OutBack
    }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed, overshoot = 1.70158f;
        internal Ease ease;
        internal int loops = 1, loopsDone;
        internal bool begun, killed;
        internal TweenCallback onComplete;
        internal Action begin;
        internal Action<float> apply;

        internal float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - Mathf.Pow(-2 * t + 2, 3) / 2;
                case Ease.OutBack: return 1 + (overshoot + 1) * Mathf.Pow(t - 1, 3) + overshoot * Mathf.Pow(t - 1, 2);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public enum RotateMode
    {
        /// <summary>
        /// DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and LocalAxisAdd; only Fast
        /// exists here.
        /// </summary>
        Fast
    }

    public class Tweener : Tween { }

    public static class TweenRunner
    {
        private static List<Tween> _tweens = new List<Tween>();

        static TweenRunner()
        {
            Engine.FrameUpdate += Update;
        }

        internal static void Clear() => _tweens = new List<Tween>();

        internal static Tweener Add(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            _tweens.Add(t);
            return t;
        }

        private static void Update()
        {
            foreach (var t in _tweens.ToList())
            {
                if (!t.killed && !t.target) t.killed = true;
                if (t.killed) continue;
                t.elapsed += Time.deltaTime;
                if (t.elapsed < t.delay) continue;
                if (!t.begun)
                {
                    t.begun = true;
                    t.begin?.Invoke();
                }
                float p = t.duration <= 0 ? 1 : (t.elapsed - t.delay) / t.duration;
                if (p < 1)
                {
                    t.apply(t.Eased(p));
                    continue;
                }
                t.apply(t.Eased(1));
                if (t.loops < 0 || ++t.loopsDone < t.loops)
                {
                    t.elapsed = t.delay;
                    continue;
                }
                t.killed = true;
                t.onComplete?.Invoke();
            }
            _tweens.RemoveAll(t => t.killed);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here, while DOTween rounds the tweened values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = default;
            return TweenRunner.Add(target, duration, () => start = target.position,
                t => target.position = Vector3.LerpUnclamped(start, endValue, t));
        }

        /// <summary>Shakes the scale around its start: vibrato oscillations that die out, ending where it began.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // Elasticity is ignored, while DOTween uses it to set how far the punch bounces back
            // past the start value.
            Vector3 start = default;
            var tween = TweenRunner.Add(target, duration, () => start = target.localScale,
                t => target.localScale = start + punch * ((1 - t) * Mathf.Sin(t * vibrato * 2 * Mathf.PI)));
            tween.ease = Ease.Linear;
            return tween;
        }

        public static Tweener DOFade(this UnityEngine.UI.Graphic target, float endValue, float duration) =>
            Fade(target, endValue, duration, () => target.color, c => target.color = c);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Fade(target, endValue, duration, () => target.color, c => target.color = c);

        /// <summary>Tweens the alpha of a color from its value when the tween starts.</summary>
        private static Tweener Fade(UnityEngine.Object target, float endValue, float duration, Func<Color> get, Action<Color> set)
        {
            float start = 0;
            return TweenRunner.Add(target, duration, () => start = get().a, t =>
            {
                var c = get();
                set(new Color(c.r, c.g, c.b, start + (endValue - start) * t));
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // As in DOMove, snapping is ignored here, while DOTween snaps the values to integers
            // when it is set.
            Vector3 start = default;
            return TweenRunner.Add(target, duration, () => start = target.localPosition,
                t => target.localPosition = Vector3.LerpUnclamped(start, endValue, t));
        }

        /// <summary>Turns each axis the short way round to the end angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default, change = default;
            return TweenRunner.Add(target, duration, () =>
            {
                start = target.eulerAngles;
                change = new Vector3(Shortest(endValue.x - start.x), Shortest(endValue.y - start.y), Shortest(endValue.z - start.z));
            }, t => target.eulerAngles = start + change * t);
        }

        private static float Shortest(float degrees)
        {
            degrees %= 360;
            return degrees > 180 ? degrees - 360 : degrees < -180 ? degrees + 360 : degrees;
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // Elasticity is ignored here as well, unlike DOTween.
            Vector3 start = default;
            var tween = TweenRunner.Add(target, duration, () => start = target.localEulerAngles,
                t => target.localEulerAngles = start + punch * ((1 - t) * Mathf.Sin(t * vibrato * 2 * Mathf.PI)));
            tween.ease = Ease.Linear;
            return tween;
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float start = 0;
            return TweenRunner.Add(target, duration, () => start = target.orthographicSize,
                t => target.orthographicSize = start + (endValue - start) * t);
        }

        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            Fade(target, endValue, duration, () => target.color, c => target.color = c);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return TweenRunner.Add(target, duration, () => start = target.localScale,
                t => target.localScale = Vector3.LerpUnclamped(start, endValue, t));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>The amplitude is the overshoot of Back eases.</summary>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            // The period argument is ignored; DOTween keeps it for Elastic eases, which this Ease
            // does not offer.
            t.ease = ease;
            t.overshoot = amplitude;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>-1 repeats until the tween is killed.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, or at its end (running the completion callback) when complete is set.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            t.killed = true;
            if (!complete) return;
            t.apply(t.Eased(1));
            t.onComplete?.Invoke();
        }
    }
}
