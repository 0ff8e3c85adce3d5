/*
 * Passes when the feature flag's state differs from requireFeatureOff: a flag that is on passes
 * when requireFeatureOff is false, and a flag that is off passes when it is true.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
	internal class FeatureRequirementEvaluator : IRequirementEvaluator
	{
		FeatureFlagRequirement featureRequirement;

		public FeatureRequirementEvaluator(FeatureFlagRequirement featureRequirement)
		{
			this.featureRequirement = featureRequirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			return FeatureFlags.CheckFlag(featureRequirement.featureFlag) ^ featureRequirement.requireFeatureOff;
		}
	}
}
