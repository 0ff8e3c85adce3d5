/*
 * Passes as soon as one child requirement passes, and fails for an empty list.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
	public struct OrListRequirementEvaluator : IRequirementEvaluator
	{
		readonly OrListRequirement _requirement;

		public OrListRequirementEvaluator(OrListRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			for (int i = 0; i < _requirement.Requirements.Length; i++)
			{
				Requirement req = _requirement.Requirements[i];
				// Each child goes through Requirements.AreValid as a one-item array, so a null
				// child counts as passing.
				bool valid = Requirements.AreValid(new[] { req }, profile, shopItem);
				if (valid)
				{
					return true;
				}
			}
			return false;
		}
	}
}
