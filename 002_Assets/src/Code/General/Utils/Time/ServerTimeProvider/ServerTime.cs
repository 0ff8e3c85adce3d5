using pelvotro.servertime;

/// <summary>
/// The game's access to server time; App picks the clock at start.
/// </summary>
public static class ServerTime
{
    public static IServerTime Instance { get; set; } = new BasicServerTime();

    public static long NowMs
    {
        get { return Instance.GetCurrentTimeLongMs(); }
    }
}
