using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends the queued events once the interval has passed since the last send.
/// </summary>
public class TimeIntervalEventSendBehaviour : IEventSendBehaviour
{
    public TimeSpan SendInterval = new TimeSpan(0, 1, 0);

    private float lastSendTime = Time.realtimeSinceStartup;

    public bool ShouldSend(Queue<string> events)
    {
        return events.Count > 0 && Time.realtimeSinceStartup - this.lastSendTime >= this.SendInterval.TotalSeconds;
    }

    public void NotifyOfSend()
    {
        this.lastSendTime = Time.realtimeSinceStartup;
    }
}
