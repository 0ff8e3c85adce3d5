/*
 * Holds the settings that KinesisFirehoseAnalyticsLogger.Init reads: the identity pool, the
 * region, the app id used as the delivery stream name, and the batch size in bytes.
 */
using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;


public class KinesisFirehoseAnalyticsLoggerSettings : AnalyticsLoggerSettings
{
    public string AppId = string.Empty;
    public string IdentityPoolId = string.Empty;
    public int BatchSizeInBytes = 5 * 1024; //5kb
    public RegionEndpoint RegionEndpoint = null;
    public bool SendEventDispatchTimes;
    public KinesisImplementation implementation;

    public enum KinesisImplementation
    {
        ServerProxy
    }

    public KinesisFirehoseAnalyticsLoggerSettings()
    {
        
    }
}
