using System.Collections.Generic;

/// <summary>
/// Maps an event's flat parameters to the shape a logger sends.
/// </summary>
public interface AnalyticsMapper
{
    Dictionary<string, object> MapEvents(string eventName, Dictionary<string, object> parameters);
}
