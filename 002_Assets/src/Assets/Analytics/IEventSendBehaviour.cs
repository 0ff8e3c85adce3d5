using System.Collections.Generic;

/// <summary>
/// Decides when the queued events are due to be sent; told of every send.
/// </summary>
public interface IEventSendBehaviour
{
    bool ShouldSend(Queue<string> events);
    void NotifyOfSend();
}
