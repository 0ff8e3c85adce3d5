namespace pelvotro.logstash
{
    /// <summary>
    /// Levels of the Logger's lines, least serious first: lines at or above
    /// LogstashLoggerSettings.MinErrorLevel are sent.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Log,
        Info,
        Warn,
        Error
    }
}
