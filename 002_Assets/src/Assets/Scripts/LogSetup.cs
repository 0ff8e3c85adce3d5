using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using pelvotro.logstash;
using UnityEngine;

/// <summary>
/// Sets up where the Logger's lines go: Unity's log, the debug console, and logstash for errors (with the recent
/// lines before them). Performance data goes to logstash with its fields.
/// </summary>
public static class LogSetup
{
    private const string LogCh = "performance";

    // Where the logstash input listens.
    public const string LogstashHost = "127.0.0.1";
    public const int LogstashPort = 5000;
    public const int LogHistoryLength = 20;

    public static void Init()
    {
        Logger.Init(new Loggable[]
        {
            new LoggerToUnity(),
            new DebugConsole.JBConsoleLogger(),
            new LogstashLogger(new LogstashLoggerSettings
            {
                Host = LogstashHost,
                Port = LogstashPort,
                JsonSerializer = fields => JsonWriter.Serialize(fields),
                LogHistoryLength = LogHistoryLength,
                ExtraFieldsPopulator = PopulateFields,
            }),
        });
    }

    public static void SendPerformanceData(string message, Dictionary<string, object> data)
    {
        var line = new StringBuilder(message);
        if (data != null)
        {
            foreach (var pair in data)
            {
                line.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            }
        }
        Logger.InfoCh(LogCh, line.ToString());

        if (LogstashLogger.Instance != null)
        {
            LogstashLogger.Instance.SendWithStandardFields(message, data);
        }
    }

    private static void PopulateFields(Dictionary<string, object> fields)
    {
        fields["appVersion"] = Application.version;
        fields["platform"] = Application.platform.ToString();
        fields["deviceModel"] = SystemInfo.deviceModel;
        fields["os"] = SystemInfo.operatingSystem;
    }
}
