namespace pelvotro.pangolin.time
{

	/// <summary>
	/// Interface that wraps up the necessary time methods we need for the monotonic clock
	/// so we can mock them for unit tests.
	/// </summary>
	public interface ISystemTimeProvider
	{
		/// <summary>
		/// Returns the current time in milliseconds that is elapsed since device last booted (excludes time that device is in sleep mode)
		///
		/// Regular system clock may jump for various reasons (GPS updates, manual changes, network, etc). This method provides access
		/// to <see cref="System.DateTime.Now"/> like clock that is guaranteed to provide monotonically increasing time values.
		///
		/// Reference: https://developer.android.com/reference/android/os/SystemClock.html#elapsedRealtime%28%29
		/// </summary>
		/// <returns>The monotonic time.</returns>
		long GetMonotonicTime();

		/// <summary>
		/// Returns the current time in milliseconds that is elapsed since Unix epoch (January 1 1970 UTC) but without considering
		/// any jumps of the regular system clock. This method is combination of <see cref="System.DateTime.Now"/> and <see cref="GetMonotonicTime()"/> methods,
		/// that has similar properties as the regular system clock, but that would not jump
		/// due to external reasons (GPS updates, manual changes, network, etc)
		/// </summary>
		/// <returns>Monotonic time since Unix epoch (January 1 1970 UTC) in milliseconds</returns>
		long GetBootTime();
	}
}
