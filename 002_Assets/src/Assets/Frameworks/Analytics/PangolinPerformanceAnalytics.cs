using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Implements the few application-specific methods required by PerformanceAnalytics for event and
/// parameter recording.
/// </summary>
public class PangolinPerformanceAnalytics : PerformanceAnalytics
{
    /// <summary>
    /// Adds the same client and application parameters that the vault connector attaches to its
    /// reward events.
    /// </summary>
    public override void AddCommonParameters(Dictionary<string, object> parameters)
    {
        PangolinAnalytics.AddClientParameters(parameters);
        PangolinAnalytics.AddApplicationParameters(parameters);
    }
}
