/*
 * Measures fractional days from the profile's LastPurchaseDay to server time and checks them
 * against MinDays and, when MaxDays is above zero, MaxDays inclusive.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements {
	public struct DaysSincePurchaseRequirementEvaluator : IRequirementEvaluator
	{
		readonly DaysSincePurchaseRequirement _requirement;

		public DaysSincePurchaseRequirementEvaluator(DaysSincePurchaseRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			// A profile with no purchase stat fails.
			if (profile.Stats.LastPurchaseStat == null)
			{
				return false;
			}

			var curTime = ServerTime.Instance.GetCurrentTime();
			var lp = profile.Stats.LastPurchaseDay;
			var playerDaysSinceLastPurchase = (curTime - lp).TotalDays;
			var playerDaysSinceLastPurchaseFloat = (float)playerDaysSinceLastPurchase;
			if (playerDaysSinceLastPurchaseFloat < _requirement.MinDays)
			{
				return false;
			}

			// A MaxDays of zero or less leaves no upper bound.
			if (_requirement.MaxDays > 0f)
			{
				return playerDaysSinceLastPurchaseFloat <= _requirement.MaxDays;
			}
			return true;
		}
	}
}
