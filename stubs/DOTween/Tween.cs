// Stand-in for DOTween (DG.Tweening): tweens and sequences that advance on the engine stand-in's frame loop,
// set their targets' values and fire their callbacks in order. Only what the game's files call.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum UpdateType { Normal, Late, Fixed, Manual }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce, INTERNAL_Custom
    }

    public abstract class Tween
    {
        public float timeScale = 1f;

        internal object target;
        internal TweenCallback onStart, onUpdate, onComplete, onKill;
        internal float duration, delay, elapsedDelay, fullPos;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal UpdateType updateType;
        internal bool autoKill = true, isIndependentUpdate, isBackwards, isPlaying = true, isComplete, active = true;
        internal bool startupDone, playedOnce, delayComplete = true;
        internal Sequence parent;

        /// <summary>Time position within the tween, loops included; setting it keeps the play state.</summary>
        public float fullPosition
        {
            get { return fullPos; }
            set { TweenManager.Goto(this, value, isPlaying); }
        }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        // Index of the loop that holds position p: moving forward a loop's start belongs to it, moving back its end.
        internal int LoopIndex(float p, bool forward)
        {
            if (duration <= 0f) return 0;
            int i = forward ? (int)Math.Floor(p / duration) : (int)Math.Ceiling(p / duration) - 1;
            if (loops >= 0 && i > loops - 1) i = loops - 1;
            return i < 0 ? 0 : i;
        }

        internal virtual void Startup() { startupDone = true; }
        internal abstract void Apply(float from, float to, UpdateMode mode);

        // Moves to a position (clamped to the tween), applies it and fires the callbacks that go with it.
        internal void DoGoto(float to, UpdateMode mode)
        {
            if (!active) return;
            if (float.IsNaN(to)) to = 0f;
            float full = FullDuration;
            if (to > full) to = full;
            if (to < 0f) to = 0f;
            if (!startupDone) Startup();
            if (!playedOnce && mode == UpdateMode.Update)
            {
                playedOnce = true;
                TweenManager.Fire(onStart);
            }
            float from = fullPos;
            bool wasComplete = isComplete;
            fullPos = to;
            isComplete = loops >= 0 && to >= full;
            Apply(from, to, mode);
            if (!active) return;
            if (mode == UpdateMode.Update) TweenManager.Fire(onUpdate);
            if (isComplete && !wasComplete) TweenManager.Fire(onComplete);
        }

        // One frame of play: the delay first, then the position moves by dt (back when playing backwards).
        internal void Step(float dt)
        {
            if (!isBackwards && !delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                delayComplete = true;
            }
            DoGoto(isBackwards ? fullPos - dt : fullPos + dt, UpdateMode.Update);
            if (isComplete || (isBackwards && fullPos <= 0f)) isPlaying = false;
        }

        internal virtual void Rewind(bool includeDelay)
        {
            isPlaying = false;
            if (includeDelay)
            {
                elapsedDelay = 0f;
                delayComplete = delay <= 0f;
            }
            if (startupDone) DoGoto(0f, UpdateMode.Goto);
            isComplete = false;
            playedOnce = false;
        }

        internal float Eased(float t)
        {
            return EaseManager.Evaluate(easeType, easeCurve, t);
        }
    }

    public abstract class Tweener : Tween
    {
        /// <summary>Makes the tween start from the given value (of the tween's own type) instead of the target's current one.</summary>
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);
        internal abstract void MakeFrom();
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsertTime;
        int itemsLoop;
        bool zeroFired;

        internal Sequence() { easeType = Ease.Linear; }

        internal void Add(Tween t, float at, bool setsInsertTime)
        {
            if (t == null || !t.active || t.parent != null || t == this) return;
            TweenManager.Remove(t);
            t.parent = this;
            t.isPlaying = false;
            if (setsInsertTime) lastInsertTime = at;
            at += t.delay;
            t.delay = 0f;
            t.delayComplete = true;
            if (t.loops < 0) t.loops = 1;
            Place(new Item { at = at, tween = t });
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void AddCallback(TweenCallback callback, float at, bool first)
        {
            var item = new Item { at = at, callback = callback };
            if (first) items.Insert(0, item);
            else Place(item);
            duration = Math.Max(duration, at);
        }

        internal float EndTime { get { return duration; } }
        internal float LastInsertTime { get { return lastInsertTime; } }

        void Place(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        /// <summary>
        /// The sequence's own easeType is never applied here: local time goes to the items
        /// unchanged. DOTween eases a sequence's whole timeline when it has an ease set.
        /// </summary>
        internal override void Apply(float from, float to, UpdateMode mode)
        {
            if (duration <= 0f)
            {
                Segment(0f, 0f, mode);
                return;
            }
            bool forward = to >= from;
            int last = LoopIndex(to, forward);
            float cur = from;
            for (;;)
            {
                int li = LoopIndex(cur, forward);
                if (loopType != LoopType.Yoyo && li != itemsLoop)
                {
                    // Another loop: its items start over (forward) or stand at their end (backward), callbacks unfired.
                    if (li > itemsLoop) RewindItems();
                    else Segment(0f, duration, UpdateMode.Goto);
                }
                float start = li * duration;
                float segEnd = forward ? Math.Min(to, start + duration) : Math.Max(to, start);
                Segment(Local(li, cur - start), Local(li, segEnd - start), mode);
                itemsLoop = li;
                if (segEnd == to) break;
                if (loopType == LoopType.Yoyo) cur = segEnd;
                else cur = (forward ? Math.Max(li + 1, last) : Math.Min(li, last + 1)) * duration;
            }
        }

        float Local(int loop, float p)
        {
            return loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - p : p;
        }

        void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].tween;
                if (t != null && t.startupDone) { t.DoGoto(0f, UpdateMode.Goto); t.isComplete = t.playedOnce = false; }
            }
            zeroFired = false;
            itemsLoop = 0;
        }

        // Moves the items from local time a to b within one loop: in time order forward, in reverse order backward.
        void Segment(float a, float b, UpdateMode mode)
        {
            if (b >= a)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    var it = items[i];
                    if (it.callback != null)
                    {
                        bool passed = (it.at > a && it.at <= b) || (it.at == 0f && a == 0f && !zeroFired);
                        if (passed && mode == UpdateMode.Update) TweenManager.Fire(it.callback);
                        continue;
                    }
                    var t = it.tween;
                    if (it.at > b || Gone(t)) continue;
                    float local = Math.Min(b - it.at, t.FullDuration);
                    if (!t.startupDone || local != t.fullPos || (local >= t.FullDuration && !t.isComplete)) t.DoGoto(local, mode);
                }
                if (a == 0f && (b > 0f || mode == UpdateMode.Update)) zeroFired = true;
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    var it = items[i];
                    if (it.callback != null)
                    {
                        if (it.at >= b && it.at < a && mode == UpdateMode.Update) TweenManager.Fire(it.callback);
                        continue;
                    }
                    var t = it.tween;
                    if (!t.startupDone || Gone(t)) continue;
                    float local = Math.Max(0f, Math.Min(b - it.at, t.FullDuration));
                    if (local != t.fullPos) t.DoGoto(local, mode);
                }
                if (b == 0f) zeroFired = false;
            }
        }

        // A tween whose target object was destroyed is left alone.
        static bool Gone(Tween t)
        {
            return t.target is UnityEngine.Object o && o == null;
        }

        internal override void Rewind(bool includeDelay)
        {
            base.Rewind(includeDelay);
            RewindItems();
        }

        internal void KillItems()
        {
            foreach (var it in items) if (it.tween != null) it.tween.active = false;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value: read with the getter at start-up, written with the setter every frame.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T2 startValue, endValue;
        internal bool hasStart;
        internal Func<T1, T2> read;
        internal Func<T2, T2, float, T1> valueAt;   // start, end, eased progress (past 1 for incremental loops)
        internal Func<T2, T2, T2> fixEnd;           // adjusts the end once the start is known (shortest rotation)

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2> read, Func<T2, T2, float, T1> valueAt)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            this.read = read;
            this.valueAt = valueAt;
        }

        internal override void Startup()
        {
            base.Startup();
            if (!hasStart) { startValue = read(getter()); hasStart = true; }
            if (fixEnd != null) endValue = fixEnd(startValue, endValue);
        }

        /// <summary>
        /// This stub only stores the new start value (and the duration when it is above 0), leaving
        /// the position and play state as they were. DOTween also rewinds the tween, without
        /// pausing it, when its start value changes.
        /// </summary>
        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            startValue = (T2)newStartValue;
            hasStart = true;
            if (newDuration > 0f) duration = newDuration;
            return this;
        }

        internal override void MakeFrom()
        {
            T2 from = endValue;
            endValue = read(getter());
            startValue = from;
            hasStart = true;
            setter(valueAt(startValue, endValue, 0f));
        }

        internal override void Apply(float from, float to, UpdateMode mode)
        {
            float t;
            int li = 0;
            if (duration <= 0f) t = Eased(isComplete ? 1f : 0f);
            else
            {
                li = LoopIndex(to, true);
                float p = Math.Min(duration, to - li * duration);
                if (loopType == LoopType.Yoyo && (li & 1) == 1) p = duration - p;
                t = Eased(p / duration);
            }
            if (loopType == LoopType.Incremental) t += li;
            setter(valueAt(startValue, endValue, t));
        }
    }

    // Plays and times the tweens that stand on their own (those in a sequence are played by it).
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static int lastFrame;

        static TweenManager()
        {
            EngineLoop.OnUpdate += () => Update(false);
            EngineLoop.OnLateUpdate += () => Update(true);
        }

        internal static void Add(Tween t)
        {
            Sync();
            tweens.Add(t);
        }

        static void Sync()
        {
            if (Time.frameCount < lastFrame) tweens.Clear();   // the frame loop was reset: earlier tweens are gone
            lastFrame = Time.frameCount;
        }
        internal static void Remove(Tween t) { tweens.Remove(t); }

        static void Update(bool late)
        {
            Sync();
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.updateType == UpdateType.Manual || (t.updateType == UpdateType.Late) != late) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; tweens.Remove(t); continue; }
                float dt = (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale;
                try { t.Step(dt); }
                catch (Exception e) { Debug.LogException(e); Kill(t, false); continue; }
                if (t.isComplete && t.autoKill) Kill(t, false);
            }
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Complete(Tween t, bool withCallbacks)
        {
            if (!t.active || t.parent != null || t.loops < 0) return;
            t.delayComplete = true;
            if (!t.isComplete) t.DoGoto(t.FullDuration, withCallbacks ? UpdateMode.Update : UpdateMode.Goto);
            t.isPlaying = false;
            if (t.autoKill) Kill(t, false);
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (!t.active || t.parent != null) return;
            if (complete) Complete(t, true);
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            if (t is Sequence s) s.KillItems();
            tweens.Remove(t);
            Fire(t.onKill);
        }

        internal static void Goto(Tween t, float to, bool andPlay)
        {
            if (!t.active || t.parent != null) return;
            t.delayComplete = true;
            t.DoGoto(to, UpdateMode.Goto);
            t.isPlaying = andPlay && !t.isComplete;
            if (t.isComplete && t.autoKill) Kill(t, false);
        }

        internal static int KillByTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && Equals(t.target, target)) { Kill(t, complete); n++; }
            return n;
        }
    }
}

namespace DG.Tweening.Core.Enums
{
    internal enum UpdateMode { Update, Goto }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>Eased progress for a linear progress t in [0, 1].</summary>
        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f, c4 = 2f * Mathf.PI / 3f, c5 = 2f * Mathf.PI / 4.5f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InQuart: return Pow(t, 4);
                case Ease.OutQuart: return 1f - Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InQuint: return Pow(t, 5);
                case Ease.OutQuint: return 1f - Pow(1f - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(-2f * t + 2f, 5) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * Pow(t - 1f, 3) + c1 * Pow(t - 1f, 2);
                case Ease.InOutBack:
                    return t < 0.5f ? Pow(2f * t, 2) * ((c2 + 1f) * 2f * t - c2) / 2f : (Pow(2f * t - 2f, 2) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
                case Ease.InElastic:
                    return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * c4);
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * c4) + 1f;
                case Ease.InOutElastic:
                    if (t <= 0f || t >= 1f) return t;
                    return t < 0.5f ? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * c5)) / 2f
                                    : Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * c5) / 2f + 1f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                case Ease.INTERNAL_Custom: return curve != null ? curve.Evaluate(t) : t;
                default: return t;
            }
        }

        static float Pow(float x, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++) r *= x;
            return r;
        }

        static float OutBounce(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1f / d1) return n1 * t * t;
            if (t < 2f / d1) return n1 * (t -= 1.5f / d1) * t + 0.75f;
            if (t < 2.5f / d1) return n1 * (t -= 2.25f / d1) * t + 0.9375f;
            return n1 * (t -= 2.625f / d1) * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct NoOptions { }
    public struct StringOptions { }
}
