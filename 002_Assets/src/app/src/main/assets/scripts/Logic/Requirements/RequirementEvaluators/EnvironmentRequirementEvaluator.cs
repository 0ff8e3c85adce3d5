/*
 * Fails for any requirement flagged requireDebug and for any current environment listed in
 * excludeEnvironments; otherwise passes.
 */
using System;
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
	internal struct EnvironmentRequirementEvaluator : IRequirementEvaluator
	{
		private readonly EnvironmentRequirement _requirement;

		public EnvironmentRequirementEvaluator(EnvironmentRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			if (_requirement.requireDebug)
			{
				return false;
			}

			// The current environment is read from EnvironmentPrefs.
			if (ArrayUtils.Contains<string>(_requirement.excludeEnvironments, EnvironmentPrefs.environment))
			{
				return false;
			}
			
			return true;
		}
	}
}
