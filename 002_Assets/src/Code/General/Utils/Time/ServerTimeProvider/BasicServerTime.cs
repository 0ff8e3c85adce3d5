/*
 * Keeps only the offset between the server clock and the device clock: SetCurrentTime measures it,
 * and each read adds it to the device's current UTC time.
 */
using System;

namespace pelvotro.servertime
{
    /// <summary>
    /// Server time as the device's clock plus the offset seen when the server last sent its time.
    /// </summary>
    public class BasicServerTime : IServerTime
    {
        private const string LogCh = "ServerTime";

        private long serverTimeMsOffset;

        public void SetCurrentTime(long serverUnixUtcTime)
        {
            long previousOffset = serverTimeMsOffset;
            serverTimeMsOffset = serverUnixUtcTime - DateTime.UtcNow.DateTimeToUnixMs();

            // A log line is written only when the offset moves by more than a second; a resync
            // that moves it from 5000 to 5400 ms stays silent.
            if (Math.Abs(serverTimeMsOffset - previousOffset) > 1000)
            {
                Logger.InfoCh(LogCh, "Server time", serverUnixUtcTime.UnixMsToDateTime(), "clock offset", serverTimeMsOffset);
            }
        }

        public long GetCurrentTimeLongMs()
        {
            return DateTime.UtcNow.DateTimeToUnixMs() + serverTimeMsOffset;
        }

        public DateTime GetCurrentTime()
        {
            return GetCurrentTimeLongMs().UnixMsToDateTime();
        }

        public DateTime ServerToLocalTime(DateTime serverTime)
        {
            // Moves a server time onto the device clock by keeping its distance from server now: a
            // server time 10 s ahead becomes device UTC now plus 10 s.
            return DateTime.UtcNow + (serverTime - GetCurrentTime());
        }
    }
}
