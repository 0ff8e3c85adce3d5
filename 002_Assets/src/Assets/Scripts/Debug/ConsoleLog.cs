/*
 * Holds one log line's fields publicly and hands them out through the IConsoleLog getters.
 */
using System;

namespace DebugConsole
{
    /// <summary>
    /// One line of the debug console's log.
    /// </summary>
    public class ConsoleLog : IConsoleLog
    {
        public ConsoleLevel Level;
        public string Channel;
        public string Message;
        public string StackTrace;
        /// <summary>
        /// JBConsole.Log fills this from the local clock when it adds the line.
        /// </summary>
        public DateTime Time;

        public ConsoleLevel GetLevel() { return Level; }
        public string GetChannel() { return Channel; }
        public string GetMessage() { return Message; }
        public string GetStackTrace() { return StackTrace; }
        public DateTime GetTime() { return Time; }
    }
}
