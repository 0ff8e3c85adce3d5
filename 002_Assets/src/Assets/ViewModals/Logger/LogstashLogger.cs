/*
 * Forwards log calls to a Logstash sender and keeps a short in-memory history of lower-priority
 * lines. Every level method funnels into HandleLog. Entries at or above settings.MinErrorLevel go
 * out at once through SendWithStandardFields, which adds timestamps, any error code and extra
 * fields, then appends the buffered history. Lower entries only enter the history queue. The first
 * instance built becomes Instance, and Service passes straight through to the sender's own
 * Service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using pelvotro.logstash;

public class LogstashLogger : Loggable
{
    LogstashSender logstashSender;

    LogstashLoggerSettings settings;

    [Obsolete("You should be using the LogstashLoggerSettings ")]
    public LogstashLogger(string host, int port,
                          Func<Dictionary<string, object>, string> jsonSerializer,
                          Action<Dictionary<string, object>> extraFieldsPopulator = null)
        : this(new LogstashLoggerSettings { ExtraFieldsPopulator = extraFieldsPopulator, Host = host, Port = port, JsonSerializer = jsonSerializer })
    {    
    }

    /// <summary>
    /// Formatted lines below the send threshold, oldest first. After each add the queue is trimmed
    /// to settings.LogHistoryLength, so with a length of 3 a fourth line drops the oldest one.
    /// </summary>
    Queue<string> logHistory = new Queue<string>();

    public LogstashLogger(LogstashLoggerSettings settings)
    {
        // Only the first logger constructed is kept as Instance; later ones don't replace it.
        if (Instance == null)
            Instance = this;

        this.settings = settings;
        logstashSender = new LogstashSender(settings);
    }

    /// <summary>
    /// Static scratch buffer shared by all instances. Each use sets Length back to 0 afterwards so
    /// the next message starts empty.
    /// </summary>
    static StringBuilder logStringBuilder = new StringBuilder();

    public static LogstashLogger Instance { get; private set; }
    public static int LastErrorCode { get; private set; }

    public void Init()
    {
    }

    public void Destroy()
    {
    }

    public void Debug( params object[] objects )
    {
        HandleLog(LogLevel.Debug, null, objects);
    }

    public void Info ( params object[] objects )
    {
        HandleLog(LogLevel.Info, null, objects);
    }

    public void Log( params object[] objects )
    {
        HandleLog(LogLevel.Log, null, objects);
    }

    public void Warn ( params object[] objects )
    {
        HandleLog(LogLevel.Warn, null, objects);
    }

    public void Error( int errorCode, params object[] objects )
    {
        LastErrorCode = errorCode;
        HandleLog( LogLevel.Error, null, objects, errorCode );
    }

    public void DebugCh ( string channel, params object[] objects )
    {
        HandleLog(LogLevel.Debug, channel, objects);
    }

    public void WarnCh(string channel, params object[] objects)
    {
        HandleLog(LogLevel.Warn, channel, objects);
    }

    public void LogCh(string channel, params object[] objects)
    {
        HandleLog(LogLevel.Log, channel, objects);
    }

    public void InfoCh(string channel, params object[] objects)
    {
        HandleLog(LogLevel.Info, channel, objects);
    }

    public void ErrorCh ( string channel, int errorCode, params object[] objects )
    {
        // An ErrorCh call whose code matches the last error is dropped, so two ErrorCh calls with
        // code 42 in a row send once. Error also updates LastErrorCode, so Error(42) followed by
        // ErrorCh with 42 sends only the first.
        if ( LastErrorCode == errorCode )
        {
            return;
        }

        LastErrorCode = errorCode;
        HandleLog( LogLevel.Error, channel, objects, errorCode );
    }

    protected virtual void HandleLog ( LogLevel level, string channel, object[] objects, int? errorCode = null )
    {
        if (level >= settings.MinErrorLevel)
        {
            // Sent messages don't carry the channel; it only appears in history lines.
            SendWithStandardFields(Logger.GetStringOf(objects), null, errorCode);
        }
        else if (settings.LogHistoryLength > 0)
        {
            // History line layout is ISO 8601 UTC time, level, channel and text, separated by
            // tabs. A null channel leaves that column empty.
            logStringBuilder.Append(DateTime.UtcNow.ToString("O")).Append('\t').Append(level).Append('\t').Append(channel).Append('\t').Append(Logger.GetStringOf(objects));
            logHistory.Enqueue(logStringBuilder.ToString());
            logStringBuilder.Length = 0;

            while (logHistory.Count > settings.LogHistoryLength)
                logHistory.Dequeue();
        }
    }

    public virtual void SendWithStandardFields(string message, Dictionary<string, object> fields = null, int? errorCode = null)
    {
        if (fields == null)
            fields = new Dictionary<string, object>();

        PopulateFields(fields, errorCode);

        // The whole history is appended after the message but is not cleared, so the same lines
        // can follow later sent messages too.
        if (settings.LogHistoryLength > 0)
        {
            logStringBuilder.Append(message);
            logStringBuilder.Append("\n\nPrevious log messages:\n\n");

            foreach (var item in logHistory)
                logStringBuilder.AppendLine(item);

            message = logStringBuilder.ToString();
            logStringBuilder.Length = 0;
        }
            
        logstashSender.Send(message, fields);
    }

     protected virtual void PopulateFields(Dictionary<string, object> fields, int? errorCode = null)
    {
        fields["clientDate"] = DateTime.Now.ToString("O");
        fields["clientUtcDate"] = DateTime.UtcNow.ToString("O");

        if (errorCode != null)
        {
            AddErrorCode(fields, errorCode.Value);
        }

        if (settings.ExtraFieldsPopulator != null)
            settings.ExtraFieldsPopulator(fields);
    }

    /// <summary>
    /// Skips PopulateFields and the history, and passes fields to the sender exactly as given,
    /// possibly null.
    /// </summary>
    public virtual void SendRaw(string message, Dictionary<string, object> fields = null)
    {
        logstashSender.Send(message, fields);
    }

    protected virtual void AddErrorCode(Dictionary<string, object> fields, int errorCode)
    {
        fields["errorCode"] = errorCode.ToString();
    }

    public void Service()
    {
        logstashSender.Service();
    }
}
