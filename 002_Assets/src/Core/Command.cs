/*
 * Three publish/subscribe event types with zero, one or two arguments share the same logic.
 * Listeners are kept in `triggers`, which rejects duplicates. Fire copies the current listeners
 * onto the end of `triggersFiring` and invokes that copy. A listener can therefore add or remove
 * listeners, or fire the same command again, without changing the run in progress. Each nested
 * Fire works on its own range of the shared buffer and removes only that range afterwards.
 */
using System;
using System.Collections.Generic;

public class Command<T1, T2>
{
    /// <summary>
    /// Shared buffer for every Fire in progress; nested calls stack their snapshots one after
    /// another in this list.
    /// </summary>
    private readonly List<Action<T1, T2>> triggersFiring = new List<Action<T1, T2>>();
    private readonly List<Action<T1, T2>> triggers = new List<Action<T1, T2>>();

    public void Fire(T1 obj1, T2 obj2)
    {
        // A nested Fire starts after the outer call's snapshot. For example, if the outer snapshot
        // holds 2 entries and there are 3 listeners, then start is 2 and end is 5.
        int start = triggersFiring.Count;
        for (int i = 0; i < triggers.Count; i++)
            triggersFiring.Add(triggers[i]);
        int end = triggersFiring.Count;

        try
        {
            // Only this call's snapshot range is invoked, so listeners added during the loop wait
            // until the next Fire.
            for (int i = start; i < end; i++)
            {
                Action<T1, T2> trigger = triggersFiring[i];
                trigger(obj1, obj2);
            }
        }
        finally
        {
            // Runs even when a listener throws, so the buffer keeps only the ranges of outer calls
            // that are still running.
            triggersFiring.RemoveRange(start, end - start);
        }
    }

    public bool HasTrigger(Action<T1, T2> trigger)
    {
        // Delegate equality means the same method on the same target counts as the same listener.
        return triggers.Contains(trigger);
    }

    public void AddListener(Action<T1, T2> trigger)
    {
        // A duplicate is logged and ignored, so a listener runs at most once per Fire.
        if (HasTrigger(trigger))
        {
            Logger.WarnCh("Command", "CommandError: Listener added twice.", trigger);
            return;
        }

        triggers.Add(trigger);
    }

    public void RemoveListener(Action<T1, T2> trigger)
    {
        // Removing a listener that was never added only logs a warning.
        if (!triggers.Remove(trigger))
            Logger.WarnCh("Command", "CommandError: Listener not added.", trigger);
    }

    public void ClearListeners()
    {
        // Stops later Fire calls, but a Fire already running still invokes its snapshot.
        triggers.Clear();
    }
}

public class Command<T>
{
    private readonly List<Action<T>> triggersFiring = new List<Action<T>>();
    private readonly List<Action<T>> triggers = new List<Action<T>>();

    /// <summary>
    /// Same snapshot scheme as the two-argument version.
    /// </summary>
    public void Fire(T obj)
    {
        int start = triggersFiring.Count;
        for (int i = 0; i < triggers.Count; i++)
            triggersFiring.Add(triggers[i]);
        int end = triggersFiring.Count;

        try
        {
            for (int i = start; i < end; i++)
            {
                Action<T> trigger = triggersFiring[i];
                trigger(obj);
            }
        }
        finally
        {
            triggersFiring.RemoveRange(start, end - start);
        }
    }

    public bool HasTrigger(Action<T> trigger)
    {
        return triggers.Contains(trigger);
    }

    public void AddListener(Action<T> trigger)
    {
        if (HasTrigger(trigger))
        {
            Logger.WarnCh("Command", "CommandError: Listener added twice.", trigger);
            return;
        }

        triggers.Add(trigger);
    }

    public void RemoveListener(Action<T> trigger)
    {
        if (!triggers.Remove(trigger))
            Logger.WarnCh("Command", "CommandError: Listener not added.", trigger);
    }

    public void ClearListeners()
    {
        triggers.Clear();
    }
}

public class Command
{
    private readonly List<Action> triggersFiring = new List<Action>();
    private readonly List<Action> triggers = new List<Action>();

    /// <summary>
    /// Same snapshot scheme as the generic versions.
    /// </summary>
    public void Fire()
    {
        int start = triggersFiring.Count;
        for (int i = 0; i < triggers.Count; i++)
            triggersFiring.Add(triggers[i]);
        int end = triggersFiring.Count;

        try
        {
            for (int i = start; i < end; i++)
            {
                Action trigger = triggersFiring[i];
                trigger();
            }
        }
        finally
        {
            triggersFiring.RemoveRange(start, end - start);
        }
    }

    public bool HasTrigger(Action trigger)
    {
        return triggers.Contains(trigger);
    }

    public void AddListener(Action trigger)
    {
        if (HasTrigger(trigger))
        {
            Logger.WarnCh("Command", "CommandError: Listener added twice.", trigger);
            return;
        }

        triggers.Add(trigger);
    }

    public void RemoveListener(Action trigger)
    {
        if (!triggers.Remove(trigger))
            Logger.WarnCh("Command", "CommandError: Listener not added.", trigger);
    }

    public void ClearListeners()
    {
        triggers.Clear();
    }
}
