/*
 * Times named intervals by the wall clock in one static dictionary. Start stores DateTime.Now
 * under a name and overwrites any running timer of that name. End tracks an event named after the
 * timer with the whole elapsed seconds, so 2.9 s reports "2", then removes the timer. Cancel
 * removes it without reporting.
 */
using System;
using System.Collections.Generic;

public class AnalyticsTimer 
{
	public AnalyticsTimer()
    {
	}

	static Dictionary<string, DateTime> timers = new Dictionary<string, DateTime>();
	
	public static void Start(string timerName)
	{
        timers[timerName] = DateTime.Now;
	}

	public static void End(string timerName)
	{
        if (timers.ContainsKey (timerName))        
        {
            var startTime = timers[timerName];
            var timeDiff = (DateTime.Now - startTime);
            var timingSeconds = (int)timeDiff.TotalSeconds;
            Analytics.TrackEvent(timerName, new Dictionary<string, object> { 
                { "timing_seconds", timingSeconds.ToString() } 
            });

            timers.Remove (timerName);
        }
	}        

    public static void Cancel(string timerName)
    {
        if (timers.ContainsKey (timerName))        
        {
            timers.Remove (timerName);
        }
    }
};
