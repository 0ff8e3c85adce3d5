/*
 * Passes only when the device region from PreciseLocale equals the requirement's region.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
	public struct RegionRequirementEvaluator : IRequirementEvaluator
	{
		readonly RegionRequirement _requirement;

		public RegionRequirementEvaluator(RegionRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			return PreciseLocale.GetRegion() == _requirement.Region;
		}
	}
}
