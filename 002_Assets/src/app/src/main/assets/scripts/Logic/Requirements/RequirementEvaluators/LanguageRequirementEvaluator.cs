/*
 * Passes only when the current language equals the requirement's language; profile and shop item
 * are not used.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
	public struct LanguageRequirementEvaluator : IRequirementEvaluator
	{
		readonly LanguageRequirement _requirement;

		public LanguageRequirementEvaluator(LanguageRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			return Lang.CurrentLanguage == _requirement.Language;
		}
	}
}
