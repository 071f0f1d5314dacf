// Stand-in for the DOTween tween add-on (DG.Tweening): tweens advance in the frame loop with the
// scaled frame time, keep running across scene loads, end on the exact end value, call OnComplete
// once, and stop when their target is destroyed or killed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only two ease types exist in this stub; DOTween has many more.
    /// </summary>
    public enum Ease { OutQuad, OutBounce }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action start;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        bool started;

        /// <summary>Advances the tween; true once it has ended.</summary>
        internal bool Step(float deltaTime)
        {
            if (target == null) return true;
            elapsed += deltaTime;
            if (elapsed < delay) return false;
            if (!started)
            {
                started = true;
                start();
            }
            var t = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
            apply(Evaluate(ease, t));
            if (t < 1f) return false;
            onComplete?.Invoke();
            return true;
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
                    if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
                    return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
                default: return t * (2f - t);
            }
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Kill only removes tweens from this list: unlike DOTween's Kill, it has no option to
        /// complete them first, so a killed tween never calls OnComplete.
        /// </summary>
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Ends the target's tweens without completing them.</summary>
        public static int Kill(object target) => tweens.RemoveAll(t => ReferenceEquals(t.target, target));

        internal static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
                if (tweens.Contains(tween) && tween.Step(deltaTime)) tweens.Remove(tween);
        }

        /// <summary>A tween from the value read when it starts (after its delay) to the end value.</summary>
        internal static Tweener To<T>(UnityEngine.Object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            var from = default(T);
            var tween = new Tweener { target = target, duration = duration };
            tween.start = () => from = get();
            tween.apply = t => set(t >= 1f ? end : lerp(from, end, t));
            tweens.Add(tween);
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) => a + (b - a) * t;
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.position, v => target.position = v, endValue, duration, Lerp);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.position.x, x => target.position = new Vector3(x, target.position.y, target.position.z), endValue, duration, Lerp);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(target, () => target.position.y, y => target.position = new Vector3(target.position.x, y, target.position.z), endValue, duration, Lerp);

        /// <summary>Tweens the euler angles, each by the shorter way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, (a, b, t) =>
            {
                float Angle(float from, float to) => from + ((to - from) % 360f + 540f) % 360f * t - 180f * t;
                return new Vector3(Angle(a.x, b.x), Angle(a.y, b.y), Angle(a.z, b.z));
            });

        public static Tweener DOColor(this Image target, Color endValue, float duration) =>
            DOTween.To(target, () => target.color, c => target.color = c, endValue, duration, Color.Lerp);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            DOTween.To(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration, Lerp);

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            DOTween.To(target, () => target.volume, v => target.volume = v, endValue, duration, Lerp);
    }
}
