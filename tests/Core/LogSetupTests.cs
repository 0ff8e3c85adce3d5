/*
 * Checks that, after LogSetup.Init, channel lines and built lines reach Unity's log as type,
 * channel and message. A handler on Application.logMessageReceived captures them. Dispose detaches
 * the handler and restores a plain Unity logger so later tests are unaffected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Core
{
    public class LogSetupTests : IDisposable
    {
        readonly List<string> unityLog = new List<string>();

        public LogSetupTests()
        {
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-core-tests"));
            Application.logMessageReceived += Heard;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Heard;
            Logger.Init(new Loggable[] { new LoggerToUnity() });
        }

        void Heard(string message, string stackTrace, LogType type) { unityLog.Add(type + " " + message); }

        [Fact]
        public void AChannelsLineReachesUnitysLogWithItsChannel()
        {
            LogSetup.Init();

            Logger.InfoCh("Holiday", "In holiday mode", 2);
            Logger.WarningCh("PreciseLocale", "Unable to determine the device locale.");
            // Write(1.5f, 2) prints two decimals, so the built line reads "LoadImposter 1.50x3".
            // The channel follows it without brackets.
            Logger.Info(Logger.Start().Write("LoadImposter ").Write(1.5f, 2).Write("x").Write(3), "Imposter");

            Assert.Equal(new[]
            {
                "Log [Holiday] In holiday mode 2",
                "Warning [PreciseLocale] Unable to determine the device locale.",
                "Log LoadImposter 1.50x3 Imposter",
            }, unityLog.FindAll(line => !line.Contains("[logstash]"))); // the log shipper's own thread logs as it starts
        }
    }
}
