using System;
using System.Collections.Generic;

/// <summary>
/// Delivers a batch of serialized events; the callback tells whether they arrived (and the error if not).
/// </summary>
public interface IEventDispatcher
{
    void Send(List<string> events, Action<bool, string> callback);
}
