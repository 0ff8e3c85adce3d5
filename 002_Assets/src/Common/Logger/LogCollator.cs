/*
 * Builds support-chat text from a message plus console logs. Collate appends the full report from
 * GetFullLog after three newlines. That report lists deduplicated errors first, then warnings,
 * then a comms timeline, then the chronological full log. CollateLatestMessagesTo separately
 * copies the newest debug console lines that fit in a character budget.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A utility class to collate logs and messages into
/// a single string. Useful for inserting it into a Support Chat bubble.
/// </summary>

public static class LogCollator
{
    /// <summary>
    /// Collate the specified messasge, list of logs and optional comms log channel.
    /// A collation is:
    /// - The default string with a blank space
    /// - Mega log
    /// </summary>
    /// <param name="messageStr">Message string.</param>
    /// <param name="logs">Logs.</param>
    /// <param name="commsLogChannel">Comms log channel.</param>

    public static string Collate(string messageStr, List<IConsoleLog> logs, string commsLogChannel)
    {
        if(string.IsNullOrEmpty(messageStr))
        {
            messageStr = string.Empty;
        }

        StringBuilder logString = new StringBuilder();

        // The call passes true, so the full log keeps only the 199 newest lines.
        logString.Append(GetFullLog(logs, commsLogChannel, true));

        messageStr += "\n\n\n" + logString;

        return messageStr;
    }

    /// <summary>
    /// Appends the debug console's latest lines, oldest first, as many as fit in maxLength characters.
    /// </summary>
    public static void CollateLatestMessagesTo(StringBuilder str, int maxLength)
    {
        List<string> lines = new List<string>();
        int length = 0;
        lock (JBConsole.Logs)
        {
            // Walks from newest to oldest and stops at the first line that doesn't fit. With
            // maxLength 100 and newest lengths 40, 50 and 30, it keeps two lines, because 90 plus
            // 30 would exceed 100. It then appends them oldest first.
            for (int i = JBConsole.Logs.Count - 1; i >= 0; i--)
            {
                string line = DefaultFormatter(JBConsole.Logs[i]);
                if (length + line.Length > maxLength)
                    break;
                length += line.Length;
                lines.Add(line);
            }
        }
        for (int i = lines.Count - 1; i >= 0; i--)
            str.Append(lines[i]);
    }

    private static string GetFullLog(List<IConsoleLog> logs, string commsLogChannel, bool forLogstash = false)
    {
        StringBuilder allLogsFormatted = new StringBuilder();

        List<IConsoleLog> errors = new List<IConsoleLog>();
        List<IConsoleLog> warnings = new List<IConsoleLog>();
        List<IConsoleLog> comm = new List<IConsoleLog>();

        allLogsFormatted.Append("FULL LOG:\n\n");

        const int maxFullLogLength = 200;

        int logCount = 0;

        // Each line is inserted at position 0 while walking backwards, so the text ends up oldest
        // first. With forLogstash, only lines with logCount below 200 are kept, but all lines
        // still feed the sections below.
        for (int i = logs.Count - 1; i >= 0; i--)
        {
            IConsoleLog log = logs[i];

            ++logCount;

            if (logCount < maxFullLogLength || !forLogstash)
            {
                allLogsFormatted.Insert(0, DefaultFormatter(log));
            }

            if (log.GetLevel() == ConsoleLevel.Error || log.GetLevel() == ConsoleLevel.Fatal)
            {
                errors.Add(log);
            }

            if (log.GetLevel() == ConsoleLevel.Warn)
            {
                warnings.Add(log);
            }

            // The comms list takes lines from the comms channel plus Error-level lines, but not
            // Fatal ones.
            if (log.GetChannel() == commsLogChannel || log.GetLevel() == ConsoleLevel.Error)
            {
                comm.Add(log);
            }
        }

        // Each call inserts its section at the front, so the last one called, ERRORS, ends up at
        // the top.
        AppendToStart(allLogsFormatted, "COMMS TIMELINE", comm, false);
        AppendToStart(allLogsFormatted, "WARNINGS", warnings, false);
        AppendToStart(allLogsFormatted, "ERRORS", errors);

        return allLogsFormatted.ToString();
    }

    private static void AppendToStart(StringBuilder str, string title, List<IConsoleLog> logs, bool stackTraces = true)
    {
        if (logs.Count == 0)
            return;

        HashSet<string> logsSeen = new HashSet<string>();
        StringBuilder logSB = new StringBuilder();

        logSB.Append(title + ": \n");

        foreach (IConsoleLog log in logs)
        {
            // Lines with identical message text appear once per section, with the newest
            // occurrence kept. Stack traces are printed only in the ERRORS section.
            if (!logsSeen.Contains(log.GetMessage()))
            {
                logsSeen.Add(log.GetMessage());
                logSB.Append("<b>" + log.GetTime().ToString("hh:mm:ss.fff") + "</b> " + log.GetMessage() + "\n");

                if (log.GetStackTrace() != null)
                {
                    if (stackTraces)
                        logSB.Append(log.GetStackTrace() + "\n");
                }
            }
        }

        logSB.Append("\n\n\n");

        str.Insert(0, logSB.ToString());
    }

    private static string DefaultFormatter(IConsoleLog log)
    {
        return "<b>" + log.GetTime().ToString("hh:mm:ss.fff") + "</b> - " +
        log.GetChannel() + " " + log.GetLevel() + " " + log.GetMessage() + "\n";
    }
}
