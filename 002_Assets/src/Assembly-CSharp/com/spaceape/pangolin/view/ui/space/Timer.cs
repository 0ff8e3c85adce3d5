/*
 * Tracks progress through a duration on the real-time clock, which Time.timeScale does not slow; a
 * pause freezes the reading, and Resume moves the start forward by the paused span.
 */
using UnityEngine;

/// <summary>
/// A countdown on real time that can be paused.
/// </summary>
public class Timer
{
    private float duration;
    private float startTime;
    private float pausedAt = -1f;

    public void Start(float seconds)
    {
        duration = seconds;
        startTime = Time.realtimeSinceStartup;
        pausedAt = -1f;
    }

    public void Pause()
    {
        if (pausedAt < 0f)
        {
            pausedAt = Time.realtimeSinceStartup;
        }
    }

    public void Resume()
    {
        if (pausedAt >= 0f)
        {
            // Started at 10, paused at 12, resumed at 15: the start becomes 13, so progress still
            // reads 2 seconds in.
            startTime += Time.realtimeSinceStartup - pausedAt;
            pausedAt = -1f;
        }
    }

    public float GetCompletionPercentage()
    {
        if (duration <= 0f)
        {
            return 1f;
        }
        float now = pausedAt >= 0f ? pausedAt : Time.realtimeSinceStartup;
        return Mathf.Clamp01((now - startTime) / duration);
    }

    public bool Finished
    {
        get { return GetCompletionPercentage() >= 1f; }
    }
}
