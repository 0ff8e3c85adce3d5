/*
 * Option bag read by LogstashSender: the TCP endpoint, the directory holding unsent messages, the
 * JSON serializer, and the sending thread's pacing and backoff timings.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.logstash
{
    public class LogstashLoggerSettings
    {
        public string Host;
        public int Port;
        public string TransactionDirectory = Path.Combine(Application.persistentDataPath, "LogstashSender");
        public Func<Dictionary<string,object>,string> JsonSerializer;

        public LogLevel MinErrorLevel = LogLevel.Error;
        public int LogHistoryLength;
        public Action<Dictionary<string,object>> ExtraFieldsPopulator;

        public TimeSpan InitialReconnectDelay = TimeSpan.FromSeconds(10);
        public TimeSpan MaximumReconnectDelay = TimeSpan.FromMinutes(3);
        /// <summary>
        /// Factor the reconnect delay is multiplied by after each pass of the sending loop, e.g.
        /// 10s, 12.5s, 15.6s, up to MaximumReconnectDelay.
        /// </summary>
        public float ReconnectDelayIncrease = 1.25f;
        public TimeSpan LogSendInterval = TimeSpan.FromMilliseconds(100);
        public TimeSpan LogSendWaitBeforeClosing = TimeSpan.FromSeconds(3);
    }
}
