/*
 * A paused Timer must not advance. 30 frames of 0.1 s is 3 of 5 s (60%), still 60% after 100
 * paused frames. 19 more frames reach 4.9 s, and two more pass 5.
 */
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Core
{
    public class TimerTests
    {
        [Fact]
        public void TheContinueCountdownStandsStillWhilePaused()
        {
            EngineLoop.Reset();
            var countdown = new Timer();
            countdown.Start(5f);

            EngineLoop.RunFrames(30, 0.1f);
            countdown.Pause();
            EngineLoop.RunFrames(100, 0.1f);
            Assert.InRange(countdown.GetCompletionPercentage(), 0.59f, 0.61f);

            countdown.Resume();
            EngineLoop.RunFrames(19, 0.1f);
            Assert.False(countdown.Finished);
            EngineLoop.RunFrames(2, 0.1f);
            Assert.True(countdown.Finished);
        }
    }
}
