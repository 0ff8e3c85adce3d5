/*
 * A lazily created singleton holds the session id, start time and a running event counter; the
 * static methods read it and forward to AnalyticsLoggerManager.instance, skipping the manager
 * whenever it is null. TrackEvent writes root and session parameters into the caller's dictionary
 * before logging it. StartSession makes a new session only when none is running, while EndSession
 * just clears that flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's way into analytics: tracked events get their root and session parameters and go, through the
/// AnalyticsLoggerManager, to every logger added.
/// </summary>
public class Analytics
{
    private static Analytics _instance;
    /// <summary>
    /// Default instance, replaceable through the setter; OnLoggedIn reads the app version from it.
    /// </summary>
    private static BaseApplicationAnalytics _applicationAnalytics = new BaseApplicationAnalytics();

    private bool sessionRunning;
    /// <summary>
    /// Neither StartSession nor EndSession resets it, so numbering carries across sessions,
    /// starting at 1 for the first event.
    /// </summary>
    private long eventSequence;

    public Guid SessionId { get; private set; }
    public DateTime SessionStartTime { get; private set; }

    public static BaseApplicationAnalytics ApplicationAnalytics
    {
        get { return _applicationAnalytics; }
        set { _applicationAnalytics = value; }
    }

    public static Analytics GetInstance()
    {
        if (_instance == null)
        {
            _instance = new Analytics();
        }
        return _instance;
    }

    /// <summary>
    /// With no manager the logger is neither added nor remembered for later.
    /// </summary>
    public static void AddLogger<TLogger, TSettings>(TSettings settings, AnalyticsMapper mapper = null)
        where TLogger : MonoBehaviour, AnalyticsLogger
        where TSettings : AnalyticsLoggerSettings
    {
        AnalyticsLoggerManager manager = AnalyticsLoggerManager.instance;
        if (manager != null)
        {
            manager.AddLogger<TLogger, TSettings>(settings, mapper);
        }
    }

    public static void StartSession()
    {
        Analytics analytics = GetInstance();
        // Calling it twice keeps the first session: Start then Start gives the same SessionId,
        // though the manager's StartSession runs both times.
        if (!analytics.sessionRunning)
        {
            analytics.sessionRunning = true;
            analytics.SessionId = Guid.NewGuid();
            analytics.SessionStartTime = DateTime.UtcNow;
            Logger.InfoCh("Analytics", "Session started", analytics.SessionId);
        }

        AnalyticsLoggerManager manager = AnalyticsLoggerManager.instance;
        if (manager != null)
        {
            manager.StartSession();
        }
    }

    public static void EndSession()
    {
        // SessionId and SessionStartTime are kept, so later events still carry the ended session's
        // values until StartSession makes a new one.
        GetInstance().sessionRunning = false;

        AnalyticsLoggerManager manager = AnalyticsLoggerManager.instance;
        if (manager != null)
        {
            manager.EndSession();
        }
    }

    public static void OnLoggedIn(string clide)
    {
        AnalyticsLoggerManager manager = AnalyticsLoggerManager.instance;
        if (manager != null)
        {
            manager.OnLoggedIn(clide, ApplicationAnalytics.GetAppVersion());
        }
    }

    public static void TrackEvent(string eventName, Dictionary<string, object> parameters)
    {
        Analytics analytics = GetInstance();
        // A given dictionary is written into, so the caller sees the added keys; any caller values
        // under the same root or session keys are overwritten.
        if (parameters == null)
        {
            parameters = new Dictionary<string, object>();
        }

        parameters[CommonAnalyticEvents.RootParameters.EventType] = eventName;
        parameters[CommonAnalyticEvents.RootParameters.EventId] = Guid.NewGuid().ToString();
        parameters[CommonAnalyticEvents.RootParameters.EventTime] = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
        // Pre-increment, so e.g. the third event tracked gets 3.
        parameters[CommonAnalyticEvents.RootParameters.EventSequence] = ++analytics.eventSequence;
        AddSessionParameters(parameters);

        AnalyticsLoggerManager manager = AnalyticsLoggerManager.instance;
        if (manager != null)
        {
            manager.LogEvent(eventName, parameters);
        }
    }

    public static void AddSessionParameters(Dictionary<string, object> parameters)
    {
        Analytics analytics = GetInstance();
        parameters[CommonAnalyticEvents.SessionParameters.SessionId] = analytics.SessionId.ToString();
        parameters[CommonAnalyticEvents.SessionParameters.StartTime] = DateUtils.DateTimeToUnixMs(analytics.SessionStartTime);
    }

    /// <summary>
    /// EndTime and Duration come from one reading of the clock, so they agree.
    /// </summary>
    public static void AddSessionEndParameters(Dictionary<string, object> parameters)
    {
        Analytics analytics = GetInstance();
        DateTime endTime = DateTime.UtcNow;
        AddSessionParameters(parameters);
        parameters[CommonAnalyticEvents.SessionParameters.EndTime] = DateUtils.DateTimeToUnixMs(endTime);
        // The cast truncates, e.g. a 90.7 second session gives 90.
        parameters[CommonAnalyticEvents.SessionParameters.Duration] = (long)(endTime - analytics.SessionStartTime).TotalSeconds;
    }
}
