/*
 * Passes when the profile's stats satisfy the requirement's StatCondition; the stats object does
 * the check.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
	internal struct StatRequirementEvaluator : IRequirementEvaluator
	{
		private readonly StatRequirement _requirement;

		public StatRequirementEvaluator(StatRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			return profile.Stats.CheckCondition(_requirement.StatCondition);
		}
	}
}
