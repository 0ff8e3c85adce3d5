/// <summary>
/// Counts kept by a debug analytics logger.
/// </summary>
public class AnalyticsStats
{
}
