/*
 * Adapts the analytics logger interface to a Unity component by forwarding each call and the Unity
 * lifecycle callbacks to a KinesisFirehoseAnalyticsImplementation. That implementation is built
 * only in Init, and every forwarding method checks it for null, so calls made before Init do
 * nothing. The login and session methods have empty bodies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Amazon;

public class KinesisFirehoseAnalyticsLogger : MonoBehaviour, AnalyticsLogger
{
    KinesisFirehoseAnalyticsImplementation implementation = null;
    public TimeSpan BatchSendInterval = new TimeSpan(0, 1, 0);

    void Start()
    {
        // Hooks the AWS SDK's Unity initializer onto this component's GameObject.
        Amazon.UnityInitializer.AttachToGameObject(this.gameObject);
    }

    public void Init(AnalyticsLoggerSettings settings)
    {
        // The settings must be a KinesisFirehoseAnalyticsLoggerSettings. Any other type makes the
        // cast yield null, and the constructor call below then dereferences it.
        KinesisFirehoseAnalyticsLoggerSettings s = settings as KinesisFirehoseAnalyticsLoggerSettings;
        // AppId is passed as the Firehose delivery stream name. BatchSizeInBytes is used both as
        // the size that triggers a send and as the cap on each batch.
        this.implementation = new KinesisFirehoseAnalyticsImplementation(
                s.IdentityPoolId, 
                s.RegionEndpoint,
                s.AppId,
                s.BatchSizeInBytes,
                this.BatchSendInterval);
    }

    public void Flush()
    {
        if (this.implementation != null)
        {
            // Nothing is sent here. The flag only makes the next SendEvents call pass its send
            // check.
            this.implementation.ForceSend = true;
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (this.implementation != null)
        {
            // Pausing writes the queued events to disk, and resuming reads them back in front of
            // any newer events.
            this.implementation.Pause(pauseStatus);
        }
    }

    public void OnDestroy()
    {
        if (this.implementation != null)
        {
            this.implementation.Destroy();
        }
    }

    public void OnApplicationQuit()
    {
        if (this.implementation != null)
        {
            // Quit also persists the batch that is currently being sent, which Destroy does not.
            this.implementation.Quit();
        }
    }

    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        if (this.implementation != null)
        {
            this.implementation.LogEvent(eventName, parameters);
        }
    }

    public void OnLoggedIn(string clide, string appVersion)
    {

    }

    public void SendEvents()
    {
        if (this.implementation != null)
        {
            this.implementation.SendEvents();
        }
    }

    public void StartSession()
    {
        
    }

    public void EndSession()
    {
        
    }
}
