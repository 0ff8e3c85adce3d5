/*
 * Buffers analytics events as JSON strings in a queue, sends them in batches through an
 * IEventDispatcher, and persists them to disk around pause, destroy and quit. LogEvent serialises
 * the parameters into the queue. SendEvents asks the send behaviours whether to send, moves a
 * batch into eventsPendingSend and hands it to the dispatcher. The batch is cleared only when the
 * dispatcher's callback reports success, so a failed batch is sent again on the next call.
 * isSending blocks overlapping sends until that callback runs. Both constructors seed the queue
 * from persisted events and then delete the save file under the default name.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using Amazon.Runtime;

public class KinesisFirehoseAnalyticsImplementation
{
    private IEventDispatcher eventDispatcher;
    private List<IEventSendBehaviour> sendBehaviours;
    private IEventBatcher eventBatcher;
    /// <summary>
    /// This field initialiser matters because the string-based constructor never assigns
    /// eventPersistance itself.
    /// </summary>
    private IEventPersistance eventPersistance = new FileSystemEventPersistance();

    private Queue<string> eventQueue = new Queue<string>();

    /// <summary>
    /// Holds the batch handed to the dispatcher. It stays non-null after a failed send so the same
    /// batch is retried.
    /// </summary>
    private List<string> eventsPendingSend;
    /// <summary>
    /// Set from the start of a dispatch until the dispatcher's callback runs.
    /// </summary>
    private bool isSending;
    
    bool _forceSend;
    public bool ForceSend
    {
        get
        {
            return _forceSend;
        }
        set
        {
            _forceSend = value;
        }
    }


    public KinesisFirehoseAnalyticsImplementation(
        IEventDispatcher eventDispatcher,
        ICollection<IEventSendBehaviour> sendBehaviors,
        IEventBatcher eventBatcher,
        IEventPersistance eventPersistance)
    {
        if (eventDispatcher == null)
        {
            throw new ArgumentNullException("eventDispatcher");
        }

        if (eventPersistance == null)
        {
            throw new ArgumentNullException("eventPersistance");
        }

        this.eventDispatcher = eventDispatcher;

        // A null collection leaves the list null, which makes ShouldSendEvents return true on
        // every call.
        if (sendBehaviors != null)
        {
            this.sendBehaviours = new List<IEventSendBehaviour>(sendBehaviors);
        }

        // A null batcher is allowed. SendEvents then takes the whole queue as one batch.
        this.eventBatcher = eventBatcher;
        this.eventPersistance = eventPersistance;

        this.eventQueue = new Queue<string>(eventPersistance.Load());
        // The static Clear deletes the default-named save file, so the events just loaded are not
        // loaded a second time.
        FileSystemEventPersistance.Clear();
    }

    public KinesisFirehoseAnalyticsImplementation(
        string identityPool, 
        Amazon.RegionEndpoint region, 
        string deliveryStream,
        int batchSizeInBytes,
        TimeSpan batchSendInterval) 
    {
        if (identityPool == null)
        {
            throw new ArgumentNullException("identityPool");
        }

        if (deliveryStream == null)
        {
            throw new ArgumentNullException("deliveryStream");
        }

        KinesisFirehoseEventDispatcher dispatcher = new KinesisFirehoseEventDispatcher();
        dispatcher.CognitoIdentityPool = identityPool;
        dispatcher.CognitoRegion = region;
        dispatcher.KinesisDeliveryStreamName = deliveryStream;
        this.eventDispatcher = dispatcher;

        TotalBytesEventSendBehaviour sendBytes = new TotalBytesEventSendBehaviour();
        sendBytes.BytesToSendThreshold = batchSizeInBytes;

        TimeIntervalEventSendBehaviour sendTime = new TimeIntervalEventSendBehaviour();
        sendTime.SendInterval = batchSendInterval;

        TotalBytesEventBatcher batcher = new TotalBytesEventBatcher();
        batcher.MaximumEventBatchSizeInBytes = batchSizeInBytes;
        this.eventBatcher = batcher;

        // Either behaviour alone can trigger a send, because ShouldSendEvents uses Exists.
        this.sendBehaviours = new List<IEventSendBehaviour>()
        {
            sendBytes, sendTime
        };

        // Reads through the FileSystemEventPersistance created by the field initialiser.
        this.eventQueue = new Queue<string>(eventPersistance.Load());
        FileSystemEventPersistance.Clear();
    }

    public void Pause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            FlushEventsToPersistence();
        }
        else 
        {
            // Persisted events are placed ahead of events logged while paused. For example, disk
            // [a,b] and queue [c] become [a,b,c].
            Queue<string> combined = new Queue<string>(this.eventPersistance.Load());
            while (this.eventQueue.Count > 0)
            {
                combined.Enqueue(this.eventQueue.Dequeue());
            }
            this.eventQueue = combined;
            FileSystemEventPersistance.Clear();
        }
    }

    public void Destroy()
    {
        this.FlushEventsToPersistence();
    }

    public void Quit()
    {
        // The in-flight batch is saved too, so it is not lost if its send never completes.
        this.FlushEventsToPersistence(true);
    }

    private void FlushEventsToPersistence(bool includePendingEvents = false)
    {
        if (includePendingEvents)
        {
            // The pending batch is written before the queued events, so the order is kept when
            // they are reloaded.
            this.eventPersistance.Save(this.eventsPendingSend, this.eventQueue);
        }
        else
        {
            this.eventPersistance.Save(this.eventQueue);
        }

        // The queue is reset so a later flush does not write the same events again.
        this.eventQueue = new Queue<string>();
    }

    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        // A null dictionary is logged as an empty JSON object. Only the parameters are serialised;
        // eventName does not appear in the JSON.
        Dictionary<string, object> customEventCollection = parameters ?? new Dictionary<string, object>();

        // If serialisation throws, the exception is swallowed and the event is dropped.
        try
        {
            string eventJson = Json.Serialize(customEventCollection);
            this.eventQueue.Enqueue(eventJson);
        }
        catch (Exception)
        {
        }
    }

    public void SendEvents()
    {
        // A call made while a dispatch is outstanding returns without doing anything.
        if (this.isSending)
        {
            return;
        }

        this.isSending = this.ShouldSendEvents();

        if (this.isSending)
        {
            // A batch left over from a failed send is resent before any new events are taken from
            // the queue.
            if (this.eventsPendingSend == null)
            {
                if (this.eventBatcher != null)
                {
                    this.eventsPendingSend = this.eventBatcher.DequeueEventBatch(this.eventQueue);
                }
                else
                {
                    // Without a batcher, the entire queue is copied and replaced with an empty
                    // one.
                    this.eventsPendingSend = new List<string>(this.eventQueue);
                    this.eventQueue = new Queue<string>();
                }
            }

            // On success the batch is released. On failure it is kept for retry. isSending is
            // cleared in both cases so later calls can dispatch again.
            this.eventDispatcher.Send(this.eventsPendingSend, delegate(bool success, string error)
            {
                if(success)
                {
                    this.eventsPendingSend = null;
                }
                this.isSending = false;
            });

            if (this.sendBehaviours != null)
            {
                // Behaviours are notified as soon as the dispatch starts, not when it succeeds.
                this.sendBehaviours.ForEach((obj) => obj.NotifyOfSend());
            }
        }
    }

    private bool ShouldSendEvents()
    {
        // Returns true when a retry is pending, when no behaviours are configured, when any
        // behaviour accepts the current queue, or when ForceSend is set. With an empty queue and
        // no behaviours, the dispatcher is still called with an empty list.
        return this.eventsPendingSend != null ||
            this.sendBehaviours == null ||
            this.sendBehaviours.Count == 0 ||
            this.sendBehaviours.Exists((obj) => obj.ShouldSend(this.eventQueue)) || 
                ForceSend;
    }
}
