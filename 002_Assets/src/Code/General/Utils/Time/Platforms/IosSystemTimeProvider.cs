/*
 * iOS provider that forwards both readings to native functions linked into the player binary
 * through the __Internal import. MonotonicServerTime treats both results as milliseconds.
 */
using System.Runtime.InteropServices;

namespace pelvotro.pangolin.time
{
    public class IosSystemTimeProvider : ISystemTimeProvider
    {
        [DllImport("__Internal", EntryPoint = "TorviNex_GetMonotonicTime")]
        private static extern long TorviNex_GetMonotonicTime();

        [DllImport("__Internal", EntryPoint = "TorviNex_GetBootTime")]
        private static extern long TorviNex_GetBootTime();

        public long GetMonotonicTime()
        {
            return TorviNex_GetMonotonicTime();
        }

        public long GetBootTime()
        {
            return TorviNex_GetBootTime();
        }
    }
}
