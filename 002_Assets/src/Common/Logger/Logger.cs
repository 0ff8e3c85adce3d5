/*
 * Static hub that fans every log call out to the current Loggable array. The static constructor
 * leaves a single LoggerToUnity in place. Init swaps in a caller-supplied array and initialises
 * each entry, while Destroy tears them down and leaves an empty array. ListenForUnityLogs routes
 * Unity's own log messages back through Error, Warn or Info when UnityLogsToLogger is set, then to
 * an optional callback.
 */
using System;
using System.Text;
using UnityEngine;

public static class Logger
{
    private static Loggable[] loggers;

    static Logger()
    {
        loggers = new Loggable[] { new ConsoleLogger() };
        // This second assignment replaces the first, so LoggerToUnity alone serves calls made
        // before Init.
        loggers = new Loggable[] { new LoggerToUnity() };
    }

    public static void Init(Loggable[] loggers_)
    {
        // A null array leaves the current loggers and the Initialised flag unchanged.
        if (loggers_ != null)
        {
            Initialised = true;
            loggers = loggers_;

            for (int i = 0; i < loggers.Length; i++)
                loggers[i].Init();
        }
    }

    public static void Destroy()
    {
        Initialised = false;

        if (loggers != null)
        {
            for (int i = 0; i < loggers.Length; i++)
                loggers[i].Destroy();
        }

        // Leaves an empty array rather than null, so later log calls loop zero times.
        loggers = new Loggable[0];
    }

    public static bool Initialised { get; private set; }


    public static Loggable[] Loggers
    {
        get { return loggers; }
    }

    public static void Log(params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].Log(objects);
        }
    }

    public static void Debug(params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].Debug(objects);
        }
    }

    public static void Warn(params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].Warn(objects);
        }
    }

    public static void Info(params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].Info(objects);
        }
    }

    public static void Error(int error, params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].Error(error, objects);
        }
    }

    public static void LogCh(string channel, params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].LogCh(channel, objects);
        }
    }

    public static void DebugCh(string channel, params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].DebugCh(channel, objects);
        }
    }

    public static void InfoCh(string channel, params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].InfoCh(channel, objects);
        }
    }

    public static void WarnCh(string channel, params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].WarnCh(channel, objects);
        }
    }

    public static void WarningCh(string channel, params object[] objects) { WarnCh(channel, objects); }

    public static CharArray Start() { return new CharArray(); }

    public static void ErrorCh(string channel, int errorCode, params object[] objects)
    {
        for (int i = 0, count = loggers.Length; i < count; i++)
        {
            loggers[i].ErrorCh(channel, errorCode, objects);
        }
    }

    public static string GetStringOf(object[] objects)
    {
        // A single object returns its own ToString. Otherwise values are joined with single
        // spaces, so ("a", 1, true) gives "a 1 True" and an empty array gives "".
        if (objects.Length == 1)
        {
            return objects[0].ToString();
        }

        StringBuilder strBuilder = new StringBuilder();
        for (int i = objects.Length - 1, j = 0; j <= i; j++)
        {
            strBuilder.Append(objects.GetValue(j));

            if (j < i)
            {
                strBuilder.Append(" ");
            }
        }

        return strBuilder.ToString();
    }

    // Turns a string into an int. This allows us to generate an error code dynamically
    // while (hopefully) minimzing potential for collisions with other pregenerated error
    // codes. If not applicable, ensure that with write CreateErrorHash(null) to set the
    // error code to 900,000,000.
    public static int CreateErrorHash(string logString)
    {
        if (logString == null)
        {
            return 900000000;
        }

        // This is to "diversify" the errros so that you don't just get
        // 900 000 001 for all similar errors, it's less likely to clash this way.
        // Difference is a max of 100 000 codes.
        int extraBitsFromBeginning = 0;
        if (logString.Length > 10)
        {
            var logStringStart = logString.Substring(0, 10);
            // Suppose the first ten characters hash to a value whose absolute value mod 1000 is
            // 123, giving 12,300,000. If the whole string's hash mod 100000 is 45,678, the result
            // is 900,000,000 + 45,678 + 12,300,000 = 912,345,678. The largest possible result is
            // 999,999,999.
            extraBitsFromBeginning = Mathf.Abs(logStringStart.GetHashCode()) % 1000;
            extraBitsFromBeginning = extraBitsFromBeginning * 100000;
        }

        int errorCodePortion = Mathf.Abs(logString.GetHashCode()) % 100000;
        return 900000000 + errorCodePortion + extraBitsFromBeginning;
    }

    /// <summary>
    /// Invokes the given callback once for each log message handled by unity.
    /// logstring and stacktrace are the parameters of the callback
    /// </summary>
    public static void ListenForUnityLogs(Application.LogCallback logCallback = null)
    {
        // Removing before adding keeps repeated calls from subscribing twice. Each call replaces
        // the stored callback, including with null.
        Application.logMessageReceived -= HandleUnityLog;
        Application.logMessageReceived += HandleUnityLog;

        unityLogCallback = logCallback;
    }

    private static Application.LogCallback unityLogCallback;

    // Whether logs coming from unity.debug should be logged to the logger
    public static bool UnityLogsToLogger = true;

    private static void HandleUnityLog(string logString, string stackTrace, LogType type)
    {
        if (UnityLogsToLogger)
        {
            string log = CreateUnityLogString(logString, stackTrace, type);

            // Error and Exception map to Error with code -1, Warning to Warn, and every other
            // type, including Assert, to Info.
            if (type == LogType.Error || type == LogType.Exception)
            {
                Error(-1, log);
            }
            else if (type == LogType.Warning)
            {
                Warn(log);
            }
            else
            {
                Info(log);
            }
        }

        if (unityLogCallback != null)
        {
            unityLogCallback(logString, stackTrace, type);
        }
    }

    public static string CreateUnityLogString(string logString, string stackTrace, LogType type)
    {
        // Only plain Log entries drop the stack trace; all other types append it after a newline.
        if (type == LogType.Log)
        {
            return logString;
        }
        else
        {
            return logString + "\n" + stackTrace;
        }
    }

}
