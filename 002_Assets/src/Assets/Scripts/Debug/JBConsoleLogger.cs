/*
 * Passes each Logger call into JBConsole's shared log. Each method sets the console level, and the
 * Ch variants also set the line's channel, while the plain methods use an empty channel. Log and
 * Info both map to Info. JBConsole.Log is static and adds to the static list without creating the
 * console object, so Init and Destroy have nothing to set up.
 */
namespace DebugConsole
{
    /// <summary>
    /// Hands the Logger's lines to the debug console with their channel and level; errors carry where they came from.
    /// </summary>
    public class JBConsoleLogger : Loggable
    {
        public void Init()
        {
        }

        public void Destroy()
        {
        }

        public void Log(params object[] objects) { JBConsole.Log(ConsoleLevel.Info, "", Logger.GetStringOf(objects)); }

        public void Debug(params object[] objects) { JBConsole.Log(ConsoleLevel.Debug, "", Logger.GetStringOf(objects)); }

        public void Warn(params object[] objects) { JBConsole.Log(ConsoleLevel.Warn, "", Logger.GetStringOf(objects)); }

        public void Info(params object[] objects) { JBConsole.Log(ConsoleLevel.Info, "", Logger.GetStringOf(objects)); }

        public void Error(int errorCode, params object[] objects)
        {
            // The error code goes in front of the message here but after it, in brackets, in
            // ErrorCh. Code 42 gives "42 msg" here and "msg (42)" there.
            JBConsole.Log(ConsoleLevel.Error, "", errorCode + " " + Logger.GetStringOf(objects), Caller());
        }

        public void LogCh(string channel, params object[] objects) { JBConsole.Log(ConsoleLevel.Info, channel, Logger.GetStringOf(objects)); }

        public void DebugCh(string channel, params object[] objects) { JBConsole.Log(ConsoleLevel.Debug, channel, Logger.GetStringOf(objects)); }

        public void InfoCh(string channel, params object[] objects) { JBConsole.Log(ConsoleLevel.Info, channel, Logger.GetStringOf(objects)); }

        public void WarnCh(string channel, params object[] objects) { JBConsole.Log(ConsoleLevel.Warn, channel, Logger.GetStringOf(objects)); }

        public void ErrorCh(string channel, int errorCode, params object[] objects)
        {
            JBConsole.Log(ConsoleLevel.Error, channel, Logger.GetStringOf(objects) + " (" + errorCode + ")", Caller());
        }

        // The stack above this logger and the Logger.
        private static string Caller()
        {
            // Three frames are skipped: this method, the Error or ErrorCh that called it, and one
            // frame above that. A longer call chain in between would change which frames appear.
            // The false argument leaves out file and line numbers.
            return new System.Diagnostics.StackTrace(3, false).ToString();
        }
    }
}
