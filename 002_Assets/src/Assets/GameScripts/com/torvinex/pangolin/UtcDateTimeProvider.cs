using System;

namespace pelvotro.pangolin.Util
{
    /// <summary>
    /// "Now" from the device's clock, in UTC.
    /// </summary>
    public class UtcDateTimeProvider : IDateTimeProvider
    {
        public static readonly IDateTimeProvider Instance = new UtcDateTimeProvider();

        public DateTime GetUtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
