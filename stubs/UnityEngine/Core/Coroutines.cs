// Stand-in for Unity's coroutines and yield instructions, stepped once a frame by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone starts true, so an operation counts as finished unless other code sets it false,
        /// and progress is only ever 0 or 1; in Unity, progress rises gradually while the operation
        /// runs, and a scene load with allowSceneActivation false holds at 0.9 without finishing.
        /// </summary>
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Routine, Async }

        internal static readonly List<Coroutine> all = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        bool owned;
        Wait wait;
        int resumeFrame;
        double until;
        AsyncOperation op;
        List<Coroutine> waiters;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, owned = owner != null, root = routine, methodName = methodName };
            c.stack.Push(routine);
            all.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopWhere(Func<Coroutine, bool> match)
        {
            foreach (var c in all.ToArray()) if (!c.done && match(c)) c.Stop();
        }

        internal void Stop() { Finish(); }

        void Finish()
        {
            if (done) return;
            done = true;
            all.Remove(this);
            stack.Clear();
            var w = waiters;
            waiters = null;
            if (w != null) foreach (var c in w) if (!c.done) c.Advance();
        }

        // Runs the routine to its next yield and records what it waits for.
        void Advance()
        {
            while (!done)
            {
                if (owned && (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)) { Finish(); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                resumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds ws) { wait = Wait.Seconds; until = Time.timeAsDouble + ws.seconds; return; }
                if (y is WaitForEndOfFrame) { wait = Wait.EndOfFrame; return; }
                if (y is Coroutine co)
                {
                    if (co.done) continue;
                    wait = Wait.Routine;
                    (co.waiters ?? (co.waiters = new List<Coroutine>())).Add(this);
                    return;
                }
                if (y is AsyncOperation ao && !ao.isDone) { wait = Wait.Async; op = ao; return; }
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = Wait.Frame;
                return;
            }
        }

        internal static void RunFrame()
        {
            foreach (var c in all.ToArray())
            {
                if (c.done) continue;
                bool due = c.wait == Wait.Frame ? Time.frameCount >= c.resumeFrame
                    : c.wait == Wait.Seconds ? Time.frameCount >= c.resumeFrame && Time.timeAsDouble >= c.until
                    : c.wait == Wait.Async && c.op.isDone;
                if (due) c.Advance();
            }
        }

        internal static void RunEndOfFrame()
        {
            foreach (var c in all.ToArray()) if (!c.done && c.wait == Wait.EndOfFrame) c.Advance();
        }
    }
}
