using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the frame rate of every frame while enabled, for the performance log of a race.
/// </summary>
public class FramerateRecorder : MonoBehaviour
{
	private int samples;
	private float totalTime;
	private float minFps = float.MaxValue;
	private float maxFps;

	public void Reset()
	{
		samples = 0;
		totalTime = 0f;
		minFps = float.MaxValue;
		maxFps = 0f;
	}

	private void Update()
	{
		float delta = Time.unscaledDeltaTime;
		if (delta <= 0f)
		{
			return;
		}

		float fps = 1f / delta;
		samples++;
		totalTime += delta;
		minFps = Mathf.Min(minFps, fps);
		maxFps = Mathf.Max(maxFps, fps);
	}

	// Adds the recorded figures to stats (a new dictionary when null) and returns it.
	public Dictionary<string, object> GetStats(Dictionary<string, object> stats)
	{
		if (stats == null)
		{
			stats = new Dictionary<string, object>();
		}

		stats["num_samples"] = samples;
		stats["min_fps"] = samples > 0 ? minFps : 0f;
		stats["max_fps"] = maxFps;
		stats["average_fps"] = totalTime > 0f ? samples / totalTime : 0f;
		return stats;
	}
}
