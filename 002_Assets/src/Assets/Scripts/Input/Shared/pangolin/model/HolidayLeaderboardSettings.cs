/*
 * Supplies the holiday leaderboard settings: a fixed cache name, no bots, and a score stat taken
 * from the holiday active at the profile's current UTC time. Without a PlayerHolidays object it
 * falls back to HolidayScore, ignores position updates and never replaces the local player.
 */
namespace pelvotro.pangolin.model {
	public class HolidayLeaderboardSettings : ILeaderboardModelSettings
	{
		private PlayerHolidays holidays;
		public HolidayLeaderboardSettings(PlayerHolidays playerHolidays)
		{
			holidays = playerHolidays;
		}

		string ILeaderboardModelSettings.LeagueCacheFilename
		{
			get { return "HolidayLeagueRoom"; }
		}

		string ILeaderboardModelSettings.SeenLeaguePlayerScoresPrefName
		{
			get { return null; }
		}

		config.StatType ILeaderboardModelSettings.ScoreStat
		{
			get
			{
				if (holidays == null) return config.StatType.HolidayScore;
				var h = GameConfigHandler.Instance.GetHolidayAt(holidays.Profile.Time.GetUtcNow());
				// When no holiday is found for the current time, the generic HolidayScore stat is
				// used.
				return h != null ? h.mechanics.leaderboardStat : config.StatType.HolidayScore;
			}
		}

		public bool AllowBots { get { return false; } }
		public bool OnlyReplaceSelf { get { return false; } }

		public string LogCh { get { return "Holiday"; } }

		void ILeaderboardModelSettings.SetLeaguePosition(int i) {
			if (holidays != null) {
				holidays.LeaderboardPosition = i;
			}
		}

		public bool ShouldReplaceLocalPlayerWithProfileData() {
			if (holidays == null) {
				return false;
			}

			var h = holidays.GetCurrentHoliday();
			// The local player is replaced with profile data only while the current holiday's
			// state is Running.
			return holidays.GetHolidayState(h, holidays.Profile.Time.GetUtcNow()) == HolidayState.Running;
		}
	}
}
