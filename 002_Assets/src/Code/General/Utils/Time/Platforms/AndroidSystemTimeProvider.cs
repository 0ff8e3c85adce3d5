/*
 * Reads Android time through static Java calls. The monotonic value is SystemClock.elapsedRealtime
 * in milliseconds since boot, and boot time is the wall clock minus that, in Unix milliseconds.
 * For example, wall 1,000,000 and elapsed 400,000 give 600,000, so changing the device clock
 * shifts the result.
 */
using UnityEngine;

namespace pelvotro.pangolin.time
{
    public class AndroidSystemTimeProvider : ISystemTimeProvider
    {
        private AndroidJavaClass systemClockClass;
        private AndroidJavaClass systemClass;

        public AndroidSystemTimeProvider()
        {
            systemClockClass = new AndroidJavaClass("android.os.SystemClock");
            systemClass = new AndroidJavaClass("java.lang.System");
        }

        public long GetMonotonicTime()
        {
            return systemClockClass.CallStatic<long>("elapsedRealtime");
        }

        public long GetBootTime()
        {
            long currentTimeMillis = systemClass.CallStatic<long>("currentTimeMillis");
            long elapsedRealtime = systemClockClass.CallStatic<long>("elapsedRealtime");
            return currentTimeMillis - elapsedRealtime;
        }
    }
}
