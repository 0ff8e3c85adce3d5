using System;

/// <summary>
/// One line of the debug console's log, as LogCollator reads it.
/// </summary>
public interface IConsoleLog
{
    ConsoleLevel GetLevel();
    string GetChannel();
    string GetMessage();
    string GetStackTrace();
    /// <summary>
    /// When the line was logged, kept beside its message, channel and stack trace.
    /// </summary>
    DateTime GetTime();
}
