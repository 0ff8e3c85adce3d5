/// <summary>
/// How serious a line in the debug console's log is.
/// </summary>
public enum ConsoleLevel
{
    Debug,
    Info,
    Warn,
    Error,
    Fatal
}
