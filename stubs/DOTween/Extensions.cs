// Stand-in for DOTween's entry points (DG.Tweening): DOTween.To/Sequence, the settings chained onto a tween
// and its controls (play, pause, rewind, complete, kill, goto, wait). Only what the game's files call.
using System;
using System.Collections;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Start(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, v => v, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Start(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, v => v, (a, b, t) => (int)Math.Round(a + (double)(b - a) * t, MidpointRounding.AwayFromZero)));
        }

        public static TweenerCore<long, long, NoOptions> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Start(new TweenerCore<long, long, NoOptions>(getter, setter, endValue, duration, v => v, (a, b, t) => (long)Math.Round(a + (double)(b - a) * t, MidpointRounding.AwayFromZero)));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Start(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, v => v, Vector3.LerpUnclamped));
        }

        internal static T Start<T>(T t) where T : Tween
        {
            TweenManager.Add(t);
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// SetEase on a Sequence stores the ease here, but this stub's Sequence never reads it, so
        /// its timeline always runs linearly. In DOTween, the ease is applied to the sequence's
        /// whole timeline.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) { t.easeType = ease; t.easeCurve = null; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.active) { t.easeType = Ease.INTERNAL_Custom; t.easeCurve = animCurve; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.startupDone)
            {
                t.delay = Math.Max(0f, delay);
                t.elapsedDelay = 0f;
                t.delayComplete = t.delay <= 0f;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.startupDone)
            {
                t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.active) t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>
        /// UpdateType.Fixed is stored, but the stub's manager steps such tweens in the normal
        /// update with Time.deltaTime. DOTween steps them in FixedUpdate.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) { t.updateType = updateType; t.isIndependentUpdate = isIndependentUpdate; }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onKill = action;
            return t;
        }

        /// <summary>Plays from the given end value back to the target's current value (which is set at once).</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (t != null && t.active && !t.startupDone) t.MakeFrom();
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active && !s.startupDone) s.Add(t, s.EndTime, true);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active && !s.startupDone) s.Add(t, s.LastInsertTime, false);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null && s.active && !s.startupDone) s.AddCallback(callback, Math.Max(0f, atPosition), false);
            return s;
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && !s.startupDone) s.AddCallback(callback, 0f, true);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) { Complete(t, false); }

        /// <summary>Goes to the end; withCallbacks also fires a sequence's inner callbacks on the way.</summary>
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null) TweenManager.Complete(t, withCallbacks);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null) TweenManager.Kill(t, complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.isPlaying = t.isBackwards ? t.fullPos > 0f : !t.isComplete;
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.isBackwards = false;
            t.Play();
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.isBackwards = true;
            t.Play();
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t != null && t.active && t.parent == null) t.Rewind(includeDelay);
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.isBackwards = false;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.Rewind(includeDelay);
            t.isPlaying = true;
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t != null) TweenManager.Goto(t, to, andPlay);
        }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.isPlaying; }

        public static bool IsComplete(this Tween t) { return t != null && t.active && t.isComplete; }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return includeLoops ? t.FullDuration : t.duration;
        }

        /// <summary>Something a coroutine yields on: it ends when the tween completes or is killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (t == null || !t.active) return null;
            return EngineLoop.StartCoroutine(WaitFor(t));
        }

        static IEnumerator WaitFor(Tween t)
        {
            while (t.active && !t.isComplete) yield return null;
        }
    }
}
