using System.Collections.Generic;
using System.Text;

/// <summary>
/// Takes events off the queue, oldest first, while the batch stays within the maximum size in bytes; a single
/// event larger than that still goes, on its own.
/// </summary>
public class TotalBytesEventBatcher : IEventBatcher
{
    public int MaximumEventBatchSizeInBytes = 5 * 1024;

    public List<string> DequeueEventBatch(Queue<string> events)
    {
        List<string> batch = new List<string>();
        int batchBytes = 0;
        while (events.Count > 0)
        {
            int eventBytes = Encoding.UTF8.GetByteCount(events.Peek());
            if (batch.Count > 0 && batchBytes + eventBytes > this.MaximumEventBatchSizeInBytes)
            {
                break;
            }
            batch.Add(events.Dequeue());
            batchBytes += eventBytes;
        }
        return batch;
    }
}
