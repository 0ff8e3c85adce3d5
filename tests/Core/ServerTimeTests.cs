/*
 * Runs one check on both clock kinds. After SetCurrentTime with a time three hours ahead, NowMs
 * and GetCurrentTime follow the server. ServerToLocalTime maps a server time ten minutes later
 * back to ten minutes from local now.
 */
using System;
using System.IO;
using pelvotro.pangolin.time;
using pelvotro.servertime;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Core
{
    public class ServerTimeTests
    {
        public ServerTimeTests()
        {
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-core-tests"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ServerTimeFollowsTheTimeTheServerSent(bool monotonicClock)
        {
            ServerTime.Instance = monotonicClock ? (IServerTime)new MonotonicServerTime() : new BasicServerTime();
            long serverNow = DateUtils.DateTimeToUnixMs(DateTime.UtcNow.AddHours(3));

            ServerTime.Instance.SetCurrentTime(serverNow);

            // Allows up to one second between setting the time and reading it.
            Assert.InRange(ServerTime.NowMs - serverNow, 0, 1000);
            Assert.InRange((ServerTime.Instance.GetCurrentTime() - DateTime.UtcNow).TotalHours, 2.99, 3.01);
            var raceEnds = ServerTime.Instance.GetCurrentTime().AddMinutes(10);
            Assert.InRange((ServerTime.Instance.ServerToLocalTime(raceEnds) - DateTime.UtcNow).TotalMinutes, 9.9, 10.1);
        }
    }
}
