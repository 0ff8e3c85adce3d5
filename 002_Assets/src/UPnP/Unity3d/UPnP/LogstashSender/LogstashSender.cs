/*
 * Ships JSON log lines to a logstash endpoint over TCP from a background thread. Send saves each
 * serialized message as a file in the transaction directory and enqueues it. The thread writes
 * queued messages over one connection and deletes each file once it is flushed. The constructor
 * re-enqueues files found in that directory. The lock-guarded queue and an AutoResetEvent link
 * callers to the thread.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using pelvotro.logstash;

public class LogstashSender
{
    private const string LogCh = "logstash";

    public LogstashSender(LogstashLoggerSettings settings)
    {
        this.settings = settings;
        // Seeds the file-name counter with the current UTC tick count, so keys in a new run start
        // from a time-based value rather than zero.
        this.nextKeyNumber = DateTime.UtcNow.Ticks;

        Directory.CreateDirectory(settings.TransactionDirectory);
        // Files come back in the order Directory.GetFiles gives them, which need not be numeric
        // key order; empty files are skipped and stay on disk.
        var files = Directory.GetFiles(settings.TransactionDirectory);

        lock (queue)
        {
            foreach (var path in files)
            {
                var bytes = File.ReadAllBytes(path);
                if (bytes == null || bytes.Length <= 0)
                    continue;

                var key = Path.GetFileName(path);
                queue.Enqueue(new Message { key = key, bytes = bytes });
            }

            if (queue.Count > 0)
            {
                // Sets the event so the thread's first wait does not block while messages are
                // already pending.
                queueWaitHandle.Set();
                EnsureSendTask();
            }
        }
    }

    public void Send(string message, Dictionary<string, object> fields = null)
    {
        var obj = new Dictionary<string, object>{
            { "@message", message }
        };
        if (fields != null)
        {
            obj["@fields"] = fields;
        }

        var json = settings.JsonSerializer(obj);
        var bytes = Encoding.UTF8.GetBytes(json + '\n');

        var keyNumber = nextKeyNumber++;
        var key = keyNumber.ToString();
        var logFilePath = Path.Combine(settings.TransactionDirectory, key);
        // The message is written to disk before it is enqueued, so it is still on disk if the
        // process stops before the thread sends it.
        File.WriteAllBytes(logFilePath, bytes);

        SystemLog("Queuing {0} bytes to logstash. Saved at {1}", bytes.Length, logFilePath);

        lock (queue)
        {
            queue.Enqueue(new Message { key = key, bytes = bytes });
        }
        queueWaitHandle.Set();
        EnsureSendTask();
    }

    public void Service()
    {
        EnsureSendTask();
    }

    private readonly LogstashLoggerSettings settings;
    private readonly Queue<Message> queue = new Queue<Message>();
    /// <summary>
    /// Auto-reset: several Sets before one wait release it only once, which is enough because the
    /// thread drains the queue before it waits again.
    /// </summary>
    private readonly System.Threading.AutoResetEvent queueWaitHandle = new System.Threading.AutoResetEvent(false);
    private System.Threading.Thread sendingThread;
    private long nextKeyNumber;

    private class Message
    {
        internal string key;
        internal byte[] bytes;
    }

    private void EnsureSendTask()
    {
        if (sendingThread == null || !sendingThread.IsAlive)
        {
            Logger.InfoCh(LogCh, "Starting logstash sender thread");
            sendingThread = new System.Threading.Thread(SendThread);
            sendingThread.IsBackground = true;
            sendingThread.Start();
        }
    }

    private void SendThread()
    {
        var reconnectSpan = settings.InitialReconnectDelay;
        while (true)
        {
            try
            {
                var current = Dequeue();

                if (current == null)
                {
                    SystemLog("Sleeping until something happens");
                    // If the event was left set by a message already sent, Dequeue can still
                    // return null here; the inner loop then writes nothing.
                    queueWaitHandle.WaitOne();
                    SystemLog("Woke up");
                    current = Dequeue();
                }

                var client = new TcpClient(settings.Host, settings.Port);
                using (var writer = client.GetStream())
                {
                    while (current != null)
                    {
                        writer.Write(current.bytes, 0, current.bytes.Length);
                        writer.Flush();

                        // The file is deleted only after Write and Flush return, so a failed write
                        // leaves it on disk.
                        File.Delete(Path.Combine(settings.TransactionDirectory, current.key));
                        SystemLog("Sent {0} bytes to logstash, deleted log {1}", current.bytes.Length, current.key);
                        System.Threading.Thread.Sleep(settings.LogSendInterval);

                        current = Dequeue();
                        if (current == null)
                        {
                            // Keeps the connection open for up to LogSendWaitBeforeClosing while
                            // waiting for a new message before closing.
                            queueWaitHandle.WaitOne(settings.LogSendWaitBeforeClosing);
                            current = Dequeue();
                        }
                    }
                    client.Close();
                }
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                SystemLog("Socket error {0} {1}",
                    ex.Message,
                    ex.Data);
            }
            catch (Exception ex)
            {
                SystemLog("Failed to send logstash stream: {0}", ex.Message);
            }

            System.Threading.Thread.Sleep(reconnectSpan);
            // The delay grows after every pass, including a normal close: 10s, then 12.5s, then
            // 15.625s with the defaults, capped at MaximumReconnectDelay.
            reconnectSpan = TimeSpan.FromTicks((long)(reconnectSpan.Ticks * settings.ReconnectDelayIncrease));
            if (reconnectSpan > settings.MaximumReconnectDelay)
            {
                reconnectSpan = settings.MaximumReconnectDelay;
            }
        }
    }

    private static void SystemLog(string format, params object[] pars)
    {
        Console.Write(DateTime.UtcNow.ToString("O"));
        Console.Write("\tLogstashSender\t");
        Console.WriteLine(format, pars);
    }

    /// <summary>
    /// Returns the head of the queue, or null when it is empty, under the same lock the enqueuers
    /// use.
    /// </summary>
    private Message Dequeue()
    {
        Message result = null;
        lock (queue)
        {
            if (queue.Count > 0)
            {
                result = queue.Dequeue();
            }
        }
        return result;
    }
}
