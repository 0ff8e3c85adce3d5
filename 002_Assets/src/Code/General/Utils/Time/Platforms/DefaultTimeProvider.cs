/*
 * Fallback provider for other platforms. Both values come from the device clock in milliseconds
 * since DateTime's origin, and boot time subtracts Environment.TickCount.
 */
using System;
using UnityEngine;

namespace pelvotro.pangolin.time
{
    public class DefaultTimeProvider : ISystemTimeProvider
    {
        public long GetMonotonicTime()
        {
            return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        }

        public long GetBootTime()
        {
            return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond - Environment.TickCount;
        }
    }
}
