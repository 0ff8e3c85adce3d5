// Stand-in for DOTween's shortcut tweens on engine objects (DG.Tweening.ShortcutExtensions, 43, 46): each one
// tweens a property of its target, which it keeps as the tween's target (for DOKill). Only what the files call.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Turns to the given euler angles the shortest way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Rotation(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.Rotation(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return Tweens.Offset(target, () => target.localPosition, v => target.localPosition = snapping ? Tweens.Snap(v) : v, duration, t => punch * Tweens.Punch(t, vibrato, elasticity));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Tweens.Offset(target, () => target.localScale, v => target.localScale = v, duration, t => punch * Tweens.Punch(t, vibrato, elasticity));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Tweens.Offset(target, () => target.localEulerAngles, v => target.localEulerAngles = v, duration, t => punch * Tweens.Punch(t, vibrato, elasticity));
        }

        /// <summary>
        /// The randomness argument is ignored here and in the two shakes below: each offset is a
        /// random point in a cube scaled by strength. In DOTween, randomness limits how far each
        /// shake's direction may stray, and 0 keeps a single direction.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Tweens.Offset(target, () => target.localPosition, v => target.localPosition = snapping ? Tweens.Snap(v) : v, duration, Tweens.Shake(strength, vibrato, fadeOut));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Tweens.Offset(target, () => target.localEulerAngles, v => target.localEulerAngles = v, duration, Tweens.Shake(strength, vibrato, fadeOut));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Tweens.Offset(target, () => target.localScale, v => target.localScale = v, duration, Tweens.Shake(strength, vibrato, fadeOut));
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration);
        }

        /// <summary>Kills the tweens that have this target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.KillByTarget(target, complete);
        }
    }

    public static class ShortcutExtensions43
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Tweens.Tint(target, () => target.color, v => target.color = v, endValue, duration);
        }
    }

    public static partial class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweens.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Tweens.Float(target, () => target.anchoredPosition.x, v =>
            {
                var p = target.anchoredPosition;
                p.x = snapping ? (float)Math.Round(v) : v;
                target.anchoredPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return Tweens.Vector(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration);
        }
    }

    // Builds the shortcut tweens.
    internal static class Tweens
    {
        internal static T Own<T>(object target, T t) where T : Tween
        {
            t.target = target;
            return DOTween.Start(t);
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Own(target, new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, v => v, (a, b, t) => a + (b - a) * t));
        }

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Own(target, new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, v => v, Vector3.LerpUnclamped));
        }

        internal static Tweener Tint(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Own(target, new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, v => v, Color.LerpUnclamped));
        }

        internal static Tweener Rotation(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, v => v, Vector3.LerpUnclamped);
            t.fixEnd = (a, b) => a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z));
            return Own(target, t);
        }

        // A tween that moves away from the start value and back to it: value = start + offset(progress).
        internal static Tweener Offset(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Func<float, Vector3> offset)
        {
            return Own(target, new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, Vector3.zero, duration, v => v, (a, b, t) => a + offset(t)));
        }

        // A swing that dies away over the tween: vibrato swings, the backswings scaled by elasticity (0..1).
        internal static float Punch(float t, int vibrato, float elasticity)
        {
            if (t <= 0f || t >= 1f) return 0f;
            float s = Mathf.Sin(t * Math.Max(1, vibrato) * Mathf.PI);
            if (s < 0f) s *= Mathf.Clamp01(elasticity);
            return s * (1f - t);
        }

        // Random offsets of the given strength, vibrato of them over the tween, fading out when asked.
        internal static Func<float, Vector3> Shake(float strength, int vibrato, bool fadeOut)
        {
            int n = Math.Max(1, vibrato);
            var points = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                var d = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                points[i] = d * (strength * (fadeOut ? 1f - (float)i / n : 1f));
            }
            return t =>
            {
                float k = Mathf.Clamp01(t) * n;
                int i = Math.Min((int)k, n - 1);
                return Vector3.LerpUnclamped(points[i], points[i + 1], k - i);
            };
        }

        internal static Vector3 Snap(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
    }
}
