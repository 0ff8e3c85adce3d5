/// <summary>
/// Error codes of the game's areas, for Logger.Error.
/// </summary>
public static class LogArea
{
    public const int Analytics = (int)ErrorCode.ANALYTIC_ERROR;
}
