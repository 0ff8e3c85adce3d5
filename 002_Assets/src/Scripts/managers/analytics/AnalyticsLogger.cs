using System.Collections.Generic;

/// <summary>
/// An analytics service the AnalyticsLoggerManager hands its events to (a MonoBehaviour on the manager's object).
/// </summary>
public interface AnalyticsLogger
{
    void Init(AnalyticsLoggerSettings settings);
    void LogEvent(string eventName, Dictionary<string, object> parameters);
    void OnLoggedIn(string clide, string appVersion);
    void SendEvents();
    void Flush();
    void StartSession();
    void EndSession();
}
