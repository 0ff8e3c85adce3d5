/*
 * Carries the app id, identity pool id and region endpoint that AWSMobileAnalyticsLogger.Init
 * reads.
 */
using UnityEngine;
using Amazon;

public class AWSMobileAnalyticsLoggerSettings : AnalyticsLoggerSettings
{
    public AWSMobileAnalyticsLoggerSettings()
    {
    }

    public string AppId = string.Empty;
    public string IdentityPoolId = string.Empty;
    public RegionEndpoint RegionEndpoint;
}
