using System;

namespace pelvotro.pangolin.Util
{
    /// <summary>
    /// Where "now" comes from, so holiday timing can be run against another clock.
    /// </summary>
    public interface IDateTimeProvider
    {
        DateTime GetUtcNow();
    }
}
