using System.Collections.Generic;
using System.Text;

/// <summary>
/// Sends once the queued events add up to the threshold in bytes.
/// </summary>
public class TotalBytesEventSendBehaviour : IEventSendBehaviour
{
    public int BytesToSendThreshold = 5 * 1024;

    public bool ShouldSend(Queue<string> events)
    {
        int totalBytes = 0;
        foreach (string eventJson in events)
        {
            totalBytes += Encoding.UTF8.GetByteCount(eventJson);
            if (totalBytes >= this.BytesToSendThreshold)
            {
                return true;
            }
        }
        return false;
    }

    public void NotifyOfSend()
    {
    }
}
