using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued steps one after another as coroutines on a coroutine runner. A step is made when its turn
/// comes, so it sees the state the steps before it left. QueueJoin adds a task that runs alongside the last
/// queued step. While paused, or while anyone holds a pause lock, the runner waits before starting the next step.
/// </summary>
public class SequenceRunner
{
    private class Task
    {
        public Delegate Source;
        public Func<IEnumerator> Make;
        public float Delay;
    }

    private readonly string name;
    private readonly List<List<Task>> queue = new List<List<Task>>();
    private readonly List<Coroutine> running = new List<Coroutine>();
    private readonly SALocker pauseLocker = new SALocker();
    private ICoroutineRunner runner;
    private Coroutine loop;
    private List<Task> current;
    private bool paused;

    public SequenceRunner() : this("Sequence")
    {
    }

    public SequenceRunner(string name)
    {
        this.name = name;
    }

    // (Re)starts the runner's loop: a runner's coroutines end when its object is disabled, so every
    // activation starts afresh; a step cut off that way is dropped.
    public void Activate(ICoroutineRunner coroutineRunner)
    {
        Deactivate();
        runner = coroutineRunner;
        loop = runner.StartCoroutine(Run());
    }

    public void Deactivate()
    {
        if (runner != null && !(runner is UnityEngine.Object unityObject && !unityObject))
        {
            foreach (var coroutine in running)
            {
                runner.StopCoroutine(coroutine);
            }
            if (loop != null)
            {
                runner.StopCoroutine(loop);
            }
        }

        running.Clear();
        current = null;
        loop = null;
        runner = null;
    }

    public void Pause(bool pause)
    {
        paused = pause;
    }

    // The runner holds before its next step until the token is released.
    public SALocker.LockToken PauseLock()
    {
        return pauseLocker.Retain();
    }

    public bool HasAnythingToDo()
    {
        return queue.Count > 0 || current != null;
    }

    public void Clear()
    {
        queue.Clear();
    }

    public void QueueAppend(Func<IEnumerator> task)
    {
        Append(task, task);
    }

    public void QueueAppend<T1>(Func<T1, IEnumerator> task, T1 a)
    {
        Append(task, () => task(a));
    }

    public void QueueAppend<T1, T2>(Func<T1, T2, IEnumerator> task, T1 a, T2 b)
    {
        Append(task, () => task(a, b));
    }

    public void QueueAppend<T1, T2, T3>(Func<T1, T2, T3, IEnumerator> task, T1 a, T2 b, T3 c)
    {
        Append(task, () => task(a, b, c));
    }

    public void QueueAppend<T1, T2, T3, T4>(Func<T1, T2, T3, T4, IEnumerator> task, T1 a, T2 b, T3 c, T4 d)
    {
        Append(task, () => task(a, b, c, d));
    }

    // Queues the task unless it is already waiting or running.
    public void QueueAppendOnce(Func<IEnumerator> task)
    {
        if (Holds(current, task))
        {
            return;
        }
        foreach (var step in queue)
        {
            if (Holds(step, task))
            {
                return;
            }
        }
        Append(task, task);
    }

    // Runs the task alongside the last queued step, starting delay seconds after it.
    public void QueueJoin<T1>(Func<T1, IEnumerator> task, float delay, T1 a)
    {
        var joined = new Task { Source = task, Make = () => task(a), Delay = delay };
        if (queue.Count == 0)
        {
            queue.Add(new List<Task> { joined });
        }
        else
        {
            queue[queue.Count - 1].Add(joined);
        }
    }

    private void Append(Delegate source, Func<IEnumerator> make)
    {
        queue.Add(new List<Task> { new Task { Source = source, Make = make } });
    }

    private static bool Holds(List<Task> step, Delegate source)
    {
        if (step != null)
        {
            foreach (var task in step)
            {
                if (Equals(task.Source, source))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private IEnumerator Run()
    {
        while (true)
        {
            while (paused || !pauseLocker.Unlocked || queue.Count == 0)
            {
                yield return null;
            }

            current = queue[0];
            queue.RemoveAt(0);

            foreach (var task in current)
            {
                running.Add(runner.StartCoroutine(task.Delay > 0 ? Delayed(task) : Make(task)));
            }

            // A step whose coroutine fails ends there; the runner goes on with the next.
            while (running.Count > 0)
            {
                var coroutine = running[0];
                yield return coroutine;
                running.Remove(coroutine);
            }

            current = null;
        }
    }

    private IEnumerator Delayed(Task task)
    {
        yield return new WaitForSeconds(task.Delay);
        yield return Make(task);
    }

    private IEnumerator Make(Task task)
    {
        var routine = task.Make();
        if (routine == null)
        {
            Logger.WarnCh(name, "Sequence step", task.Source.Method.Name, "gave no routine");
        }
        return routine ?? Empty();
    }

    private static IEnumerator Empty()
    {
        yield break;
    }
}
