/*
 * Queues analytics events and hands each one to every registered logger, optionally through a
 * mapper that rewrites its parameters first. The instance property lazily builds one manager on
 * its own GameObject that survives scene loads. StartSession starts the loggers' sessions, clears
 * the queue and starts a per-frame coroutine that dispatches queued events and asks loggers to
 * send about every 10 seconds. EndSession drains the queue, flushes, ends the loggers' sessions
 * and stops the coroutine. Every call into a logger or mapper is wrapped, so one that throws does
 * not stop the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using MiniJSON;

/// <summary>
/// Generic Analytics Logger for send events in a queue to various listeners.
/// </summary>
internal class AnalyticsLoggerManager : MonoBehaviour
{
    public class LoggerSettings
    {
        public AnalyticsLogger Logger;
        public AnalyticsMapper Mapper;
    }

    /// <summary>
    /// Seconds of accumulated frame time between the coroutine's periodic SendEvents(false) calls.
    /// </summary>
    const int POSTING_INTERVAL_SECS = 10;

    private List<LoggerSettings> loggers = new List<LoggerSettings>();
    private Queue<EventData> queue = new Queue<EventData>();
    /// <summary>
    /// Makes repeated StartSession or EndSession calls do nothing until the other one has run.
    /// </summary>
    private bool isRunning;

    #region Instance Methods.
    private static AnalyticsLoggerManager _instance;
    private static GameObject _instanceGO;
    /// <summary>
    /// Once set, the instance getter returns null after the manager is gone rather than building a
    /// new GameObject during shutdown.
    /// </summary>
    private static bool _appQuit;

    static AnalyticsLoggerManager ()
    {
    }

    static bool DefaultCanSendLogsFunc()
    {
        return true;
    }

    public static AnalyticsLoggerManager instance
    {
        get
        {
            if (_instance == null && !_appQuit) {
                Logger.DebugCh ("Analytics", "Creating Analytics Logger Manager");
                // The GameObject is kept in _instanceGO because the generic AddLogger attaches
                // logger components to it.
                _instanceGO = new GameObject ("AnalyticsLoggerManager");
                _instance = _instanceGO.AddComponent<AnalyticsLoggerManager> ();
                DontDestroyOnLoad (_instanceGO);
            }
            return _instance;
        }
    }
    #endregion

    #region Instance Methods.
    /// <summary>
    /// This only enqueues. Nothing reaches a logger until the coroutine or EndSession dequeues it.
    /// </summary>
    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        if (Debug.isDebugBuild)
        {
            Logger.DebugCh("Analytics", "Adding Message to Queue: ", eventName, Json.Serialize (parameters));
        }
        else
        {
            Logger.DebugCh("Analytics", "Adding Message to Queue: ", eventName);
        }
        // EventData keeps the caller's dictionary itself, so changes the caller makes before
        // dequeuing show up in what loggers receive.
        queue.Enqueue(new EventData(eventName, parameters));
    }

    public virtual void StartSession()
    {
        if (!isRunning) 
        {
            Logger.LogCh("Analytics", "Start Session", UniqueDevice.Id);

            foreach (var logger in loggers)
            {
                try
                {
                    logger.Logger.StartSession();
                }
                catch (Exception ex)
                {
                    Logger.DebugCh("Analytics", "Exception in analytics loop", ex);
                }
            }
            // Clearing after the loggers' StartSession drops any event queued before the session
            // began.
            queue.Clear();
            // Started by name so that EndSession can stop it with the same string.
            StartCoroutine("LogAndSendLoop_Coroutine");
            isRunning = true;
        }
    }

    public virtual void OnLoggedIn(string clide, string appVersion) 
    {
        foreach (var logger in loggers)
        {
            try
            {
                logger.Logger.OnLoggedIn(clide, appVersion);
            }
            catch (Exception ex)
            {
                Logger.DebugCh("Analytics", "Exception in ending session", ex);
            }
        }
    }

    /// <summary>
    /// Sends any outstanding logs to the analytics servers
    /// </summary>
    public virtual void Flush()
    {
        // This only flushes and sends from the loggers. Events still waiting in this manager's
        // queue are not dispatched here.
        SendEvents(true);
    }

    public virtual void FlushSession()
    {
        SendEvents(true);
    }
    
    public virtual void EndSession()
    {
        if (isRunning)
        {
            // Draining ignores ShouldSendAnalytics and runs synchronously, so 5 queued events mean
            // 5 dispatch passes and then one flush. With an empty queue, no flush is requested.
            if (queue.Count > 0)
            {
                while (queue.Count > 0) 
                {
                    ProcessNextQueuedEvent();
                }
                SendEvents(true);
            }

            foreach (var logger in loggers)
            {
                try
                {
                    logger.Logger.EndSession();
                }
                catch (Exception ex)
                {
                    Logger.DebugCh("Analytics", "Exception in ending session", ex);
                }
            }
            StopCoroutine("LogAndSendLoop_Coroutine");
            isRunning = false;
        }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Logger.ErrorCh("Analytics", 30, "Seems like we have multiple AnalyticsLoggerManager game objects. Please delete from scene.");
            return;
        }
    }
    #endregion

    #region MonoBehaviour Methods

    /// <summary>
    /// Unity callback
    /// </summary>
    void OnDestroy()
	{
		// Only the singleton tears down. Clearing the statics lets a later instance access build a
		// fresh manager unless the app is quitting.
		if (_instance == this) 
        {
            EndSession();
            _instance = null;
            _instanceGO = null;
		}
	}

    void OnApplicationQuit()
    {
        _appQuit = true;
    }
    #endregion

    #region Private Methods.
    class EventData
    {
        public EventData(string eventName, Dictionary<string,object> parameters)
        {
            this.eventName = eventName;
            this.parameters = parameters;
        }

        public string eventName;
        public Dictionary<string,object> parameters;
    }

    /// <summary>
    /// Runs every frame. While ShouldSendAnalytics is false, no event is dispatched and the timer
    /// stops, so queued events wait rather than being lost.
    /// </summary>
    IEnumerator LogAndSendLoop_Coroutine()
    {
        float timer = 0f;
        while (true)
        {
            if (Analytics.ApplicationAnalytics.ShouldSendAnalytics())
            {
                ProcessNextQueuedEvent();

                timer += Time.deltaTime;
                // Subtracting keeps the overshoot: at 60 fps the timer might reach 10.01 and
                // restart at 0.01, so sends stay about 10 seconds apart without drifting.
                if (timer >  POSTING_INTERVAL_SECS)
                {
                    timer -= POSTING_INTERVAL_SECS;
                    SendEvents( false );
                }
            }
            yield return null;
        }
    }

    private void ProcessNextQueuedEvent()
    {
        if( queue.Count > 0 )
        {
            var newEvent = queue.Dequeue();
            if (newEvent != null)
            {
                LogEvent(newEvent);
            }
        }
    }

    private void LogEvent(EventData sendEvent)
    {
        foreach (var logger in loggers)
        {
            try
            {
                // Each logger gets what its own mapper returns, or the queued dictionary when it
                // has no mapper. A mapper exception is caught like a logger exception and skips
                // only that logger.
                var logParams = sendEvent.parameters;
                if ( logger.Mapper != null )
                {
                    logParams = logger.Mapper.MapEvents(sendEvent.eventName, sendEvent.parameters);
                }

                // In the editor, events are still mapped but never reach the loggers.
                if (!Application.isEditor)
                {
                    logger.Logger.LogEvent(sendEvent.eventName, logParams);
                }
            }
            catch (Exception ex)
            {
                Logger.DebugCh("Analytics", "Exception in analytics log event", ex);
            }
        }
    }

    private void SendEvents(bool flush)
    {
        foreach (var logger in loggers)
        {
            try
            {
                // When flushing is requested, Flush runs before SendEvents.
                if( flush )
                    logger.Logger.Flush();

                logger.Logger.SendEvents();
            } 
            catch (Exception ex)
            {
                Logger.DebugCh("Analytics", "Exception in analytics send events", ex);
            }
        }
    }

	private void AddLogger (AnalyticsLogger logger, AnalyticsMapper mapper = null)
    {
		Logger.DebugCh ("Analytics", "Adding new Logger of type '" + logger.GetType() + "'");
		loggers.Add(new LoggerSettings{Logger = logger, Mapper = mapper});
	}

    /// <summary>
    /// Public method to initialize a Analytics Logger interface.
    /// </summary>
    /// <typeparam name="TLogger">Type of logger with MonoBehaviour implementing AnalyticsLogger.</typeparam>
    /// <typeparam name="TSettings">Type of settings derived from AnalyticsLoggerSettings.</typeparam>
    /// <param name="settings">Settings.</param>
    public void AddLogger<TLogger,TSettings>(TSettings settings, AnalyticsMapper mapper = null)
        where TLogger : MonoBehaviour, AnalyticsLogger
        where TSettings : AnalyticsLoggerSettings
    {
		// Determine if there is an existing logger of this type added.
		// If not, then add it.
		var foundExistingLogger = false;
		// Compares exact runtime types, so a subclass of a registered logger type still counts as
		// new.
		for( var index = 0; index < loggers.Count; index++ )
		{
			var item = loggers [index].Logger;
			var itemType = item.GetType ();
			if (itemType == typeof(TLogger)) 
			{
				foundExistingLogger = true;
				break;
			}
		}

		if (false == foundExistingLogger) 
		{
			// Init runs with the settings before the logger is registered, so it is initialised
			// before any event reaches it.
			var logger = _instanceGO.AddComponent<TLogger> ();
			logger.Init(settings);
			this.AddLogger(logger, mapper);
		} 
		else 
		{
			var message = string.Format ("Unable to add analytics logger of type {0} as one already exists.", typeof(TLogger).ToString ());
			// A duplicate is rejected with only a warning, and its settings and mapper are
			// ignored.
			Logger.WarnCh("Analytics", message);
		}
    }

    public void NativeMessageToLoggerCallback(string message)
    {
        Logger.DebugCh("Analytics", message);
    }
    #endregion
}
