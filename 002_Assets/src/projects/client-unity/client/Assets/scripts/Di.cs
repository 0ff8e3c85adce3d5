/// <summary>
/// Development log lines: they go to the Logger on its channels.
/// </summary>
public static class Di
{
    public static void LogCh(string channel, params object[] objects)
    {
        Logger.LogCh(channel, objects);
    }

    public static void InfoCh(string channel, params object[] objects)
    {
        Logger.InfoCh(channel, objects);
    }

    public static void WarnCh(string channel, params object[] objects)
    {
        Logger.WarnCh(channel, objects);
    }
}
