/*
 * Holds the lengths of a holiday's stages as TimeSpans and moves them through the proto stream
 * under keys 1 to 7. Each duration arrives as a long count of milliseconds and becomes a TimeSpan.
 * Write leaves out any duration equal to zero, so a missing key and a zero duration read back the
 * same.
 */
using System;
using System.ComponentModel;
using valvivex;

namespace pelvotro.pangolin.config
{
	/// <summary>
	/// How long each stage of a holiday lasts, counted from its show date: visible, registration (each player's
	/// registration opens at a point spread over the stagger), the leaderboards, their stabilisation and the results.
	/// </summary>
	public class HolidayTimings : ValvivexItem
	{
		/// <summary>
		/// "00:00:00" is TimeSpan.Zero, the same value Write treats as absent and the value each
		/// field starts with.
		/// </summary>
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan visibleDuration;
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan registrationStagger;
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan registrationOpenDuration;
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan registrationDuration;
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan leaderboardDuration;
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan leaderboardStabilization;
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan resultsDuration;

		public HolidayTimings()
		{}

		public HolidayTimings(ValvivexRoot root) : base(root)
		{}

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch(_key)
			{
				// The long is a count of milliseconds: 90000 becomes 1 minute 30 seconds, and
				// 86400000 becomes one day.
				case 1: visibleDuration = TimeSpan.FromMilliseconds(_input.ReadLong()); break;
				case 2: registrationStagger = TimeSpan.FromMilliseconds(_input.ReadLong()); break;
				case 3: registrationOpenDuration = TimeSpan.FromMilliseconds(_input.ReadLong()); break;
				case 4: registrationDuration = TimeSpan.FromMilliseconds(_input.ReadLong()); break;
				case 5: leaderboardDuration = TimeSpan.FromMilliseconds(_input.ReadLong()); break;
				case 6: leaderboardStabilization = TimeSpan.FromMilliseconds(_input.ReadLong()); break;
				case 7: resultsDuration = TimeSpan.FromMilliseconds(_input.ReadLong()); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (visibleDuration != TimeSpan.Zero) _output.Write(1, visibleDuration);
			if (registrationStagger != TimeSpan.Zero) _output.Write(2, registrationStagger);
			if (registrationOpenDuration != TimeSpan.Zero) _output.Write(3, registrationOpenDuration);
			if (registrationDuration != TimeSpan.Zero) _output.Write(4, registrationDuration);
			if (leaderboardDuration != TimeSpan.Zero) _output.Write(5, leaderboardDuration);
			if (leaderboardStabilization != TimeSpan.Zero) _output.Write(6, leaderboardStabilization);
			if (resultsDuration != TimeSpan.Zero) _output.Write(7, resultsDuration);
		}
	}
}
