using System;
using System.Text;

/// <summary>
/// Conversions between DateTime and the unix times (UTC) that the server and the configs use,
/// and the short "1d 4h" form of a time span that timers show.
/// </summary>
public static class DateUtils
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private const long MillisPerDay = 24L * 60 * 60 * 1000;

    public static DateTime UnixMsToDateTime(this long unixMs)
    {
        return Epoch.AddMilliseconds(unixMs);
    }

    public static long DateTimeToUnixMs(this DateTime dateTime)
    {
        return (long)(ToUtc(dateTime) - Epoch).TotalMilliseconds;
    }

    public static int DateTimeToUnixSecs(DateTime dateTime)
    {
        return (int)(ToUtc(dateTime) - Epoch).TotalSeconds;
    }

    public static int DateTimeToUnixDays(DateTime dateTime)
    {
        return (int)Math.Floor((ToUtc(dateTime) - Epoch).TotalDays);
    }

    public static long DaysToMillis(long days)
    {
        return days * MillisPerDay;
    }

    // "2d 5h", "5h 12m", "12m 3s", "3s": the two largest units, or every unit down to seconds when allUnits;
    // a span that has passed shows as "0s".
    public static string CreateFriendlyTimeSpanString(TimeSpan span, string prefix, bool allUnits)
    {
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }

        var units = new[] { span.Days, span.Hours, span.Minutes, span.Seconds };
        var names = new[] { "d", "h", "m", "s" };
        var text = new StringBuilder(prefix);
        int written = 0;
        for (int i = 0; i < units.Length; i++)
        {
            if (written == 0 && units[i] == 0 && i < units.Length - 1)
            {
                continue;
            }
            if (written > 0)
            {
                text.Append(' ');
            }
            text.Append(units[i]).Append(names[i]);
            if (++written == 2 && !allUnits)
            {
                break;
            }
        }
        return text.ToString();
    }

    private static DateTime ToUtc(DateTime dateTime)
    {
        return dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
    }
}
