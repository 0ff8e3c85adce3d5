/*
 * A component that implements the analytics logger interface by writing events to the log and
 * nothing else. Every lifecycle, session and sending method is empty, and Stats and LogChannel are
 * never assigned here. LogEvent writes "analyticsEvent=" and the event name, then appends only
 * those parameters whose key starts with "attributes:".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class AnalyticsDebugLogger : MonoBehaviour, AnalyticsLogger
{
    public class Settings : AnalyticsLoggerSettings { }
    
    /// <summary>
    /// The length is checked before each parameter is added. Once it reaches 1920 characters, a
    /// single "..." replaces all remaining parameters, so the line can run past 1920 by the last
    /// parameter's length plus three.
    /// </summary>
    private const int StopAddThreshold = 1920;

    private const string AttributesPrefix = "attributes:";
    
    public AnalyticsStats Stats { get; private set; }

    public string LogChannel { get; private set; }

    public bool Enabled { get; set; }

    public void Init(AnalyticsLoggerSettings settings)
    {
    }

    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        var chars = Logger.Start();
        chars.Write("analyticsEvent=");
        chars.Write(eventName);
        foreach (var parameter in parameters)
        {
            // Null values are skipped before the length check, so they never cause the "..."
            // cut-off.
            if (parameter.Value != null)
            {
                if (chars.Length >= StopAddThreshold)
                {
                    chars.Write("...");
                    break;
                }

                // Parameters without the prefix are dropped from the line. The prefix length is
                // passed with the key when it is written.
                if (parameter.Key.StartsWith(AttributesPrefix, StringComparison.Ordinal))
                {
                    chars.Write(' ').Write(parameter.Key, AttributesPrefix.Length);
                    chars.Write('=').Write(parameter.Value.ToString());
                }
            }
        }
	    Logger.Info(chars, "Analytics");
    }

    public void OnLoggedIn(string clide, string appVersion)
    {
    }

    public void SendEvents()
    {
    }

    public void StartSession()
    {
    }

    public void EndSession()
    {
    }

    public void Flush()
    {
    }

    public void Purge()
    {
    }

    public void SetIsOnline(bool isOnline)
    {
    }
}
