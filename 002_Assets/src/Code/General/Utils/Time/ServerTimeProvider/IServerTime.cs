using System;

namespace pelvotro.servertime
{
    /// <summary>
    /// The server's clock as the client follows it: set from the times the server sends, read in between.
    /// </summary>
    public interface IServerTime
    {
        void SetCurrentTime(long serverUnixUtcTime);
        long GetCurrentTimeLongMs();
        DateTime GetCurrentTime();
        DateTime ServerToLocalTime(DateTime serverTime);
    }
}
