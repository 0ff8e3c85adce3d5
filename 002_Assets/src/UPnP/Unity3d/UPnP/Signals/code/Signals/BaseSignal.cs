/*
 * Signals are callback lists: each Signal class keeps one multicast delegate that Add and Remove
 * change and that Dispatch invokes with its arguments, and the + and - operators do the same on
 * the same instance. BaseSignal gives every variant shared debug hooks, which are static delegates
 * called on construction, before an Add and before a Dispatch. EnableMultiAddValidationLogging
 * makes the pre-add hook report a callback added twice. EnableLeakValidationLogging makes the
 * pre-dispatch hook report callbacks whose target object reports itself equal to null, as a
 * destroyed UnityEngine.Object does.
 */
using System;

#region IMPORTS
using System.Collections.Generic;

#endregion

public abstract class BaseSignal
{
    /// <summary>
    /// Static, so one hook serves every signal of every type; set it before creating signals to see
    /// each one.
    /// </summary>
    public static Action<BaseSignal> DebugInstanceCreated;

    public static Action<BaseSignal, Delegate> DebugPreAdd;

    public static Action<BaseSignal> DebugPreDispatch;

    public BaseSignal()
    {
        if (DebugInstanceCreated != null)
            DebugInstanceCreated(this);
    }

    public abstract Delegate[] GetInvocationList();

    /// <summary>
    /// Contains on the Delegate[] resolves to ArrayUtils.Contains, which uses Array.IndexOf and so
    /// matches a delegate with the same target and method.
    /// </summary>
    public virtual bool Contains(Delegate callback)
    {
        return GetInvocationList().Contains(callback);
    }

    protected virtual void OnPreAdd(Delegate callback)
    {
        if (DebugPreAdd != null)
            DebugPreAdd(this, callback);
    }

    protected virtual void OnPreDispatched()
    {
        if (DebugPreDispatch != null)
            DebugPreDispatch(this);
    }

    public void LogValidationFailures()
    {
        Validate(OnValidationFail);
    }

    protected virtual void OnValidationFail(Delegate failedDelegate)
    {
        Logger.Error(20003,
            "Signal validation failed for callback '" + failedDelegate.Method.Name + "' by '" + failedDelegate.Method.DeclaringType.FullName
            + "'. Maybe the object got destroyed without calling Signal.Remove().");
    }

    /// <summary>
    /// Walks a snapshot of the invocation list and calls failedDelegate for each callback whose
    /// Target is a non-null reference that still Equals null; static methods have a null Target and
    /// are never reported.
    /// </summary>
    public void Validate(Action<Delegate> failedDelegate)
    {
        Delegate[] invocationList = GetInvocationList();
        for (int i = 0, count = invocationList.Length; i < count; i++)
        {
            Delegate del = invocationList[i];
            if (del.Target != null && del.Target.Equals(null))
            {
                failedDelegate(del);
            }
        }
    }

    /// <summary>
    /// Assigns rather than adds, replacing any hook already set on DebugPreDispatch; from then on
    /// every Dispatch on any signal validates first.
    /// </summary>
    public static void EnableLeakValidationLogging()
    {
        DebugPreDispatch = OnDebugPreDispatch;
    }

    private static void OnDebugPreDispatch(BaseSignal signal)
    {
        signal.LogValidationFailures();
    }

    /// <summary>
    /// Likewise replaces DebugPreAdd, so each Add checks the current list before the callback is
    /// appended.
    /// </summary>
    public static void EnableMultiAddValidationLogging()
    {
        DebugPreAdd = OnDebugPreAdd;
    }

    private static void OnDebugPreAdd(BaseSignal signal, Delegate callback)
    {
        // This runs before the append, so a match means the callback is already registered.
        if (signal.Contains(callback))
        {
            Logger.Error(20003, "Signal callback '" + callback.Method.Name + "' of '" + callback.Method.DeclaringType.FullName
                         + "' was added multiple times. Use AddUnique if you want to lazy add once.");
        }
    }
}

public class Signal : BaseSignal
{
    /// <summary>
    /// Starts with an empty delegate so the list is never null: Dispatch can call it without a
    /// check, and removing the last real callback leaves the no-op behind. The no-op is part of
    /// GetInvocationList.
    /// </summary>
    private Action localCallbacks = delegate { };

    public Signal()
        : base()
    {
    }

    private event Action callbacks
    {
        add
        {
            localCallbacks += value;
        }

        remove
        {
            localCallbacks -= value;
        }
    }

    public void Add(Action callback)
    {
        OnPreAdd(callback);
        localCallbacks += callback;
    }

    /// <summary>
    /// Skips OnPreAdd, so a duplicate never triggers the multi-add report; the check uses Contains,
    /// which compares target and method.
    /// </summary>
    public void AddUnique(Action callback)
    {
        if (Contains(callback))
            return;

        localCallbacks += callback;
    }

    /// <summary>
    /// Removing a callback that was never added leaves the list unchanged; with duplicates, each
    /// call removes one registration, the most recently added match.
    /// </summary>
    public void Remove(Action callback)
    {
        localCallbacks -= callback;
    }

    /// <summary>
    /// Resets to a fresh no-op rather than null, which keeps the list non-null.
    /// </summary>
    public void RemoveAll()
    {
        localCallbacks = delegate { };
    }

    /// <summary>
    /// Callbacks run in the order added. A callback added or removed during dispatch does not
    /// change this call, since the delegate is immutable, and an exception in one callback stops
    /// the rest.
    /// </summary>
    public void Dispatch()
    {
        OnPreDispatched();
        localCallbacks();
    }

    public override System.Delegate[] GetInvocationList()
    {
        return localCallbacks.GetInvocationList();
    }

    /// <summary>
    /// Mutates and returns the same instance, so signal += cb keeps every other reference in step.
    /// </summary>
    public static Signal operator +(Signal signal, Action callback)
    {
        signal.Add(callback);
        return signal;
    }

    public static Signal operator -(Signal signal, Action callback)
    {
        signal.Remove(callback);

        return signal;
    }
}

/// <summary>
/// A typed signal with 1 types.
/// </summary>
/// <typeparam name="T1">A type for the callback to expect.</typeparam>
public class Signal<T1> : BaseSignal
{
    /// <summary>
    /// Same never-null no-op start as the parameterless Signal.
    /// </summary>
    private Action<T1> localCallbacks = delegate { };

    public Signal()
        : base()
    {
    }

    private event Action<T1> callbacks
    {
        add
        {
            localCallbacks += value;
        }

        remove
        {
            localCallbacks -= value;
        }
    }

    public void Add(Action<T1> callback)
    {
        OnPreAdd(callback);
        localCallbacks += callback;
    }

    /// <summary>
    /// No pre-add hook here either; duplicates are silently skipped.
    /// </summary>
    public void AddUnique(Action<T1> callback)
    {
        if (Contains(callback))
            return;

        localCallbacks += callback;
    }

    public void Remove(Action<T1> callback)
    {
        localCallbacks -= callback;
    }

    public void RemoveAll()
    {
        localCallbacks = delegate { };
    }

    /// <summary>
    /// Every callback receives the same argument a, after the pre-dispatch hook runs.
    /// </summary>
    public void Dispatch(T1 a)
    {
        OnPreDispatched();
        localCallbacks(a);
    }

    public override System.Delegate[] GetInvocationList()
    {
        return localCallbacks.GetInvocationList();
    }

    public static Signal<T1> operator +(Signal<T1> signal, Action<T1> callback)
    {
        signal.Add(callback);
        return signal;
    }

    public static Signal<T1> operator -(Signal<T1> signal, Action<T1> callback)
    {
        signal.Remove(callback);

        return signal;
    }
}

/// <summary>
/// A typed signal with 2 expected types.
/// </summary>
/// <typeparam name="T1">type of first parameter expected by the callback</typeparam>
/// <typeparam name="T2">type of second parameter expected by the callback</typeparam>
public class Signal<T1, T2> : BaseSignal
{
    private Action<T1, T2> localCallbacks = delegate { };

    public Signal()
        : base()
    {
    }

    private event Action<T1, T2> callbacks
    {
        add
        {
            localCallbacks += value;
        }

        remove
        {
            localCallbacks -= value;
        }
    }

    public void Add(Action<T1, T2> callback)
    {
        OnPreAdd(callback);
        localCallbacks += callback;
    }

    public void AddUnique(Action<T1, T2> callback)
    {
        if (Contains(callback))
            return;

        localCallbacks += callback;
    }

    public void Remove(Action<T1, T2> callback)
    {
        localCallbacks -= callback;
    }

    public void RemoveAll()
    {
        localCallbacks = delegate { };
    }

    /// <summary>
    /// Arguments are passed unchanged to each callback in the order the callbacks were added.
    /// </summary>
    public void Dispatch(T1 a, T2 b)
    {
        OnPreDispatched();
        localCallbacks(a, b);
    }

    public override System.Delegate[] GetInvocationList()
    {
        return localCallbacks.GetInvocationList();
    }

    /// <summary>
    /// Returns the same instance it changed.
    /// </summary>
    public static Signal<T1, T2> operator +(Signal<T1, T2> signal, Action<T1, T2> callback)
    {
        signal.Add(callback);
        return signal;
    }

    public static Signal<T1, T2> operator -(Signal<T1, T2> signal, Action<T1, T2> callback)
    {
        signal.Remove(callback);

        return signal;
    }
}

/// <summary>
/// A typed signal with 3 expected types.
/// </summary>
/// <typeparam name="T1">type of first parameter expected by the callback</typeparam>
/// <typeparam name="T2">type of second parameter expected by the callback</typeparam>
/// <typeparam name="T3">type of third parameter expected by the callback</typeparam>
public class Signal<T1, T2, T3> : BaseSignal
{
    private Action<T1, T2, T3> localCallbacks = delegate { };

    public Signal()
        : base()
    {
    }

    private event Action<T1, T2, T3> callbacks
    {
        add
        {
            localCallbacks += value;
        }

        remove
        {
            localCallbacks -= value;
        }
    }

    public void Add(Action<T1, T2, T3> callback)
    {
        OnPreAdd(callback);
        localCallbacks += callback;
    }

    public void AddUnique(Action<T1, T2, T3> callback)
    {
        // Checked against target and method, so two lambdas that capture different objects count
        // as distinct.
        if (Contains(callback))
            return;

        localCallbacks += callback;
    }

    public void Remove(Action<T1, T2, T3> callback)
    {
        localCallbacks -= callback;
    }

    public void RemoveAll()
    {
        localCallbacks = delegate { };
    }

    /// <summary>
    /// Runs the pre-dispatch hook first, then calls every callback with a, b and c.
    /// </summary>
    public void Dispatch(T1 a, T2 b, T3 c)
    {
        OnPreDispatched();
        localCallbacks(a, b, c);
    }

    public override System.Delegate[] GetInvocationList()
    {
        return localCallbacks.GetInvocationList();
    }

    public static Signal<T1, T2, T3> operator +(Signal<T1, T2, T3> signal, Action<T1, T2, T3> callback)
    {
        signal.Add(callback);
        return signal;
    }

    public static Signal<T1, T2, T3> operator -(Signal<T1, T2, T3> signal, Action<T1, T2, T3> callback)
    {
        signal.Remove(callback);

        return signal;
    }
}

/// <summary>
/// A typed signal with 4 expected types.
/// </summary>
/// <typeparam name="T1">type of first parameter expected by the callback</typeparam>
/// <typeparam name="T2">type of second parameter expected by the callback</typeparam>
/// <typeparam name="T3">type of third parameter expected by the callback</typeparam>
/// <typeparam name="T4">type of fourth parameter expected by the callback</typeparam>
public class Signal<T1, T2, T3, T4> : BaseSignal
{
    /// <summary>
    /// Never null, for the same reason as in the other signal classes.
    /// </summary>
    private Action<T1, T2, T3, T4> localCallbacks = delegate { };

    public Signal()
        : base()
    {
    }

    private event Action<T1, T2, T3, T4> callbacks
    {
        add
        {
            localCallbacks += value;
        }

        remove
        {
            localCallbacks -= value;
        }
    }

    public void Add(Action<T1, T2, T3, T4> callback)
    {
        OnPreAdd(callback);
        localCallbacks += callback;
    }

    public void AddUnique(Action<T1, T2, T3, T4> callback)
    {
        if (Contains(callback))
            return;

        localCallbacks += callback;
    }

    /// <summary>
    /// Removes one matching registration; leaked callbacks stay until they are removed here or by
    /// RemoveAll.
    /// </summary>
    public void Remove(Action<T1, T2, T3, T4> callback)
    {
        localCallbacks -= callback;
    }

    public void RemoveAll()
    {
        localCallbacks = delegate { };
    }

    /// <summary>
    /// Runs OnPreDispatched first, so with leak logging on, every dispatch also scans the list.
    /// </summary>
    public void Dispatch(T1 a, T2 b, T3 c, T4 d)
    {
        OnPreDispatched();
        localCallbacks(a, b, c, d);
    }

    public override System.Delegate[] GetInvocationList()
    {
        return localCallbacks.GetInvocationList();
    }

    public static Signal<T1, T2, T3, T4> operator +(Signal<T1, T2, T3, T4> signal, Action<T1, T2, T3, T4> callback)
    {
        signal.Add(callback);
        return signal;
    }

    /// <summary>
    /// Mutates the left operand and returns it.
    /// </summary>
    public static Signal<T1, T2, T3, T4> operator -(Signal<T1, T2, T3, T4> signal, Action<T1, T2, T3, T4> callback)
    {
        signal.Remove(callback);

        return signal;
    }
}
