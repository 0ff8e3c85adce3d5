/*
 * Passes when the local time since the profile's previous login, in fractional days, is at least
 * MinDays and, if MaxDays is above zero, at most MaxDays. Example: 2.5 days with MinDays 2 and
 * MaxDays 3 passes.
 */
using System;
using pelvotro.pangolin.config;

namespace Logic.Requirements {
	public struct DaysSinceLoginRequirementEvaluator : IRequirementEvaluator
	{
		readonly DaysSinceLoginRequirement _requirement;

		public DaysSinceLoginRequirementEvaluator(DaysSinceLoginRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			var playerDaysSinceLogin = DateTime.Now - profile.Stats.PreviousLoginTime;
			var playerDaysSincePreviousLogin = (float)playerDaysSinceLogin.TotalDays;

			if (playerDaysSincePreviousLogin < _requirement.MinDays)
			{
				return false;
			}

			if (_requirement.MaxDays > 0f)
			{
				return playerDaysSincePreviousLogin <= _requirement.MaxDays;
			}
			return true;
		}
	}
}
