using System.Collections.Generic;

/// <summary>
/// Takes the next batch to send off the front of the event queue.
/// </summary>
public interface IEventBatcher
{
    List<string> DequeueEventBatch(Queue<string> events);
}
