using UnityEngine;
using System.Collections.Generic;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.Runtime;
using Amazon.Util;

/// <summary>
/// Unity component that forwards analytics events and session pause/resume to the AWS Mobile
/// Analytics manager. The manager adds it as a component and calls Init before any other method.
/// </summary>
public class AWSMobileAnalyticsLogger : MonoBehaviour, AnalyticsLogger
{
    public AWSMobileAnalyticsLogger()
    {
    }

    public void Start()
    {
        // Attaches the AWS Unity initializer to this component's game object when Unity starts the
        // component.
        UnityInitializer.AttachToGameObject(this.gameObject);
    }

    // Custom Event Method to create and prefill the different fields of the metrics event.
    static CustomEvent CreateEvent(string eventName, Dictionary<string,object> parameters)
    {
        var customEvent = new CustomEvent(eventName);
        foreach (var kv in parameters)
        {
            customEvent.AddAttribute(kv.Key, kv.Value.ToString());
        }

        return customEvent;
    }
    

    /// <summary>
    /// Stays null until Init runs, which is why every method that uses it checks for null first.
    /// </summary>
    MobileAnalyticsManager analyticsManager;

    // Method that gets called when logger gets initialized - quasi like a constructor
    public void Init(AnalyticsLoggerSettings settings)
    {
        // Init expects the AWS settings subclass; the same region endpoint is used for the
        // credentials and for the manager.
        var awsSettings = settings as AWSMobileAnalyticsLoggerSettings;
        var cognitoCreds = new CognitoAWSCredentials (awsSettings.IdentityPoolId, awsSettings.RegionEndpoint);
        analyticsManager = MobileAnalyticsManager.GetOrCreateInstance (awsSettings.AppId, cognitoCreds, awsSettings.RegionEndpoint);
    }
    

    // Method that takes a standard event name and a dictionary of values and logs the event to the analytics logger
    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        // Always check analyticsManager because in the editor or an unsupported platform
        // it can be null.
        if (analyticsManager != null)
        {
            // Map the event name and values to your custom event.
            var eventObj = CreateEvent(eventName, parameters);
            if (eventObj != null)
            {
                analyticsManager.RecordEvent(eventObj);
            }
        }
    }

    /// <summary>
    /// Logger is notified when user logs in.
    /// </summary>
    public void OnLoggedIn(string clide, string appVersion) 
    {

    }

    // Method that flushes the event queue of the analytics logger
    public void SendEvents()
    {
    }

    // Flushes events immediately.
    public void Flush()
    {
    }

    // Method that logs the start of the session. This is your change to do session initialization when analytics manager marks the start of a session
    public void StartSession()
    {
        if (analyticsManager != null) 
        {
            // A new session maps to resuming the AWS session.
            analyticsManager.ResumeSession ();
        }
    }

    // Method that logs the end of the session. This is your change to do session finalization when analytics manager marks the end of a session
    public void EndSession()
    {
        if (analyticsManager != null) 
        {
            // Ending a session maps to pausing the AWS session.
            analyticsManager.PauseSession ();
        }
    }
}
