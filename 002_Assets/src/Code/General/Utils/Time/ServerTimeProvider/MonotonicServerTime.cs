/*
 * Keeps a server-synchronised clock as the platform's monotonic counter plus an offset, so device
 * clock changes don't move it. The constructor picks the platform provider and restores the offset
 * from PlayerPrefs. If the boot time matches the previous run within tolerance, the saved
 * monotonic offset still applies. On a first run, a reboot or a clock jump, the offset is rebuilt
 * from the device clock plus the saved server-minus-clock difference. SetCurrentTime stores both
 * offsets after each server sync, and all values are saved as hex strings and flushed at once.
 */
using System;
using System.Globalization;
using pelvotro.servertime;
using UnityEngine;

namespace pelvotro.pangolin.time
{
    public class MonotonicServerTime : IServerTime
    {
        private const string LogCh = "ServerTime";
        /// <summary>
        /// Window for accepting a boot time against the stored one, in milliseconds: from 60 s
        /// earlier to 10 s later. Boot time is derived from the wall clock, so setting the clock
        /// back 2 minutes gives -120,000 and falls outside the window.
        /// </summary>
        private const long NEGATIVE_BOOT_TOLERANCE = -60 * 1000L;
        private const long POSITIVE_BOOT_TOLERANCE = 10 * 1000L;

        /// <summary>
        /// PlayerPrefs keys holding the last boot time, the monotonic offset and the
        /// server-minus-device-clock offset.
        /// </summary>
        private const string PrefLastBootTime = "monotonic.0";
        private const string PrefServerMonotonicOffset = "monotonic.1";
        private const string PrefServerClockOffset = "monotonic.2";

        /// <summary>
        /// Server Unix milliseconds minus the provider's monotonic reading at sync time.
        /// </summary>
        private long serverTimeMonotonicOffset;
        /// <summary>
        /// Session-only shift added by AddDebugMinutes; it is never saved and is not reset by
        /// SetCurrentTime.
        /// </summary>
        private int debugOffsetMs;

        private static MonotonicServerTime instance;
        private AndroidJavaClass systemClockClass;
        private AndroidJavaClass systemClass;

        private ISystemTimeProvider systemTimeProvider;

        public MonotonicServerTime()
        {
            switch(Application.platform)
            {
                case RuntimePlatform.Android:
                    systemTimeProvider = new AndroidSystemTimeProvider();
                    break;
                case RuntimePlatform.IPhonePlayer:
                    systemTimeProvider = new IosSystemTimeProvider();
                    break;
                default:
                    systemTimeProvider = new DefaultTimeProvider();
                    break;
            }
            
            long bootTime = systemTimeProvider.GetBootTime();
            // -1 marks a missing or unreadable stored boot time.
            long prevBootTime = Load(PrefLastBootTime, -1);
            if (prevBootTime == -1)
            {
                // No stored boot time, use the clock offset
                SetupFromSavedClockOffset();
            }
            else
            {
                long diff = bootTime - prevBootTime;
                if (diff < NEGATIVE_BOOT_TOLERANCE)
                {
                    Logger.ErrorCh(LogCh, 33, "Last boot time", prevBootTime.UnixMsToDateTime(), "new boot time", bootTime.UnixMsToDateTime(), "difference", diff);
                    SetupFromSavedClockOffset();
                }
                else if (diff > POSITIVE_BOOT_TOLERANCE)
                {
                    // user rebooted 
                    SetupFromSavedClockOffset();
                }
                else
                {
                    // long.MinValue marks a missing offset, because any real offset, negative ones
                    // included, must stay usable.
                    long serverMonotonicOffsetMs = Load(PrefServerMonotonicOffset, long.MinValue);
                    if (serverMonotonicOffsetMs != long.MinValue)
                    {
                        serverTimeMonotonicOffset = serverMonotonicOffsetMs;
                    }
                    else
                    {
                        SetupFromSavedClockOffset();
                    }
                }
            }
            // Saved on every construction, so the next launch compares against this launch's boot
            // time.
            Save(PrefLastBootTime, bootTime);
            Flush();
        }

        private void SetupFromSavedClockOffset()
        {
            long clockTimeMs = DateTime.UtcNow.DateTimeToUnixMs();
            // this offset is used if the clock time was broken and has since been fixed by the user
            clockTimeMs += Load(PrefServerClockOffset, 0);
            // Example: device clock 1,000,000, saved clock offset 5,000 and monotonic reading
            // 300,000 give an offset of 705,000. With no saved offset, the device clock is taken
            // as server time.
            serverTimeMonotonicOffset = clockTimeMs - systemTimeProvider.GetMonotonicTime();
        }

        public void SetCurrentTime(long serverUnixUtcTime)
        {
            long currentMonotonicTime = systemTimeProvider.GetMonotonicTime();
            long previousOffset = serverTimeMonotonicOffset;
            // Stays valid until the monotonic counter restarts. The clock offset saved below
            // survives a reboot as long as the device clock is left alone.
            serverTimeMonotonicOffset = serverUnixUtcTime - currentMonotonicTime;
            Save(PrefServerMonotonicOffset, serverTimeMonotonicOffset);

            long currentLocalUnixTime = DateTime.UtcNow.DateTimeToUnixMs();

            long serverClockOffset = serverUnixUtcTime - currentLocalUnixTime;
            Save(PrefServerClockOffset, serverClockOffset);

            Flush();

            // Syncs that agree with the previous offset to within one second aren't logged.
            if (Math.Abs(serverTimeMonotonicOffset - previousOffset) > 1000)
            {
                Logger.InfoCh(LogCh, "Server time ", serverUnixUtcTime.UnixMsToDateTime(), "serverTimeMonotonicOffset", serverTimeMonotonicOffset, "localClockTime", DateTime.UtcNow, "serverTimeClockOffset", serverClockOffset, "calculated server time", GetCurrentTime());
            }
        }

        public long serverTimeMsOffset => GetCurrentTimeLongMs() - DateTime.UtcNow.DateTimeToUnixMs();

        public long GetCurrentTimeLongMs()
        {
            return systemTimeProvider.GetMonotonicTime() + serverTimeMonotonicOffset + debugOffsetMs;
        }

        public DateTime GetCurrentTime()
        {
            return GetCurrentTimeLongMs().UnixMsToDateTime();
        }

        /// <summary>
        /// Shifts the device's current time by the gap between the given and current server times.
        /// For example, server now 10,000 and an event at 70,000 map to local now plus 60 s.
        /// </summary>
        public DateTime ServerToLocalTime(long serverTime)
        {
            long offset = serverTime - GetCurrentTimeLongMs();
            return DateTime.UtcNow.AddMilliseconds(offset);
        }

        public DateTime ServerToLocalTime(DateTime serverTime)
        {
            TimeSpan offset = serverTime - GetCurrentTime();
            return DateTime.UtcNow + offset;
        }

        public DateTime LocalToServerTime(DateTime localTime)
        {
            TimeSpan offset = localTime - DateTime.UtcNow;
            return GetCurrentTime() + offset;
        }

        public void AddDebugMinutes(int amount)
        {
            debugOffsetMs += amount * 60 * 1000;
        }

        private static void Flush()
        {
            PlayerPrefs.Save();
        }

        private void Save(string key, long value)
        {
            // Hex via ToString("X") stores negative offsets as 16-digit two's complement: -1
            // becomes FFFFFFFFFFFFFFFF, which Load's HexNumber parse reads back as -1.
            PlayerPrefs.SetString(key, value.ToString("X"));
        }

        private long Load(string key, long @default)
        {
            string value = PlayerPrefs.GetString(key, null);
            // Missing, empty or unparsable values all yield the default.
            return string.IsNullOrEmpty(value) ? @default : long.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var res) ? res : @default;
        }
    }
}
