/// <summary>
/// Base class for communicating settings to logger creation.
/// </summary>
public class AnalyticsLoggerSettings
{
    public AnalyticsLoggerSettings()
    {
    }
}
