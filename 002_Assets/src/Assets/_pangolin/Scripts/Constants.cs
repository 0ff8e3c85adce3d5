using UnityEngine;

/// <summary>
/// Game Constants
/// Note: Only static values are allowed.
/// </summary>

public static class Constants {
	public const string TRACK_LAYER = "TRACK";
	public const string FAR_DISTANCE_LAYER = "Far";
	public const int BEZIER_INTERVALS = 50; // how many curves to split up the track into
	public const int MAX_THROTTLE_INPUT = 100;
	public const int MAX_STEER_INPUT = 200;  // double so that floats between -1.0 and 1.0
	/// <summary>
	/// Keep this in step with MAX_STEER_INPUT. For example, a raw steer of 100 becomes 0.5.
	/// </summary>
	public const float ONE_OVER_MAX_STEER = 1.0f / 200.0f;
	public const float ONE_OVER_MAX_THROTTLE = 1.0f / 100;
	public const string CLIDE_BOSS = "BOSS";
	/// <summary>
	/// Converts metres per second to miles per hour, so 10 m/s is about 22.4 mph.
	/// </summary>
	public static float VEL_TO_MPH = 2.23694f;
    public static float KART_SYNC_INTERVAL = 0.2f;
	public static string SPIN_ANIM_TRIGGER = "spin_around_code";
	public static float DEFAULT_UPDATE = 1.0f / 60.0f;
}
