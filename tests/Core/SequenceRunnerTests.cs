/*
 * Tests that SequenceRunner runs queued coroutine steps on a PangolinCoroutineRunner. No step runs
 * while the runner is paused or while a PauseLock is held. Once free, the steps run in queue
 * order, each finishing before the next starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Core
{
    public class SequenceRunnerTests
    {
        readonly List<string> done = new List<string>();

        /// <summary>
        /// Logs a start entry, waits the given number of frames, then logs an end entry, so
        /// overlapping steps would show interleaved entries.
        /// </summary>
        IEnumerator Step(string name, int frames)
        {
            done.Add(name + " start");
            for (int i = 0; i < frames; i++)
                yield return null;
            done.Add(name + " end");
        }

        [Fact]
        public void QueuedStepsRunInOrderOnlyWhileNotPausedOrLocked()
        {
            EngineLoop.Reset();
            var runner = new GameObject("CoroutineRunner", typeof(PangolinCoroutineRunner)).GetComponent<PangolinCoroutineRunner>();
            var sequence = new SequenceRunner("Test");
            sequence.Activate(runner);
            sequence.Pause(true);
            sequence.QueueAppend(Step, "intro", 3);
            sequence.QueueAppend(Step, "rewards", 1);

            EngineLoop.RunFrames(5);
            Assert.Empty(done);

            sequence.Pause(false);
            var raceLock = sequence.PauseLock();
            EngineLoop.RunFrames(5);
            Assert.Empty(done);

            raceLock.Release();
            // RunUntil gives up after 20 frames; the 3 + 1 frames of waiting fit well within that.
            Assert.True(EngineLoop.RunUntil(() => !sequence.HasAnythingToDo(), 20));
            Assert.Equal(new[] { "intro start", "intro end", "rewards start", "rewards end" }, done);
        }
    }
}
