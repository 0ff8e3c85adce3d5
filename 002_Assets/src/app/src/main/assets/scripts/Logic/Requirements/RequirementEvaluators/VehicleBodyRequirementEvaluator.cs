/*
 * Passes when the body's unlocked state differs from requireNotHave: an unlocked body passes
 * normally, and a locked one passes when requireNotHave is set.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements {
	class VehicleBodyRequirementEvaluator : IRequirementEvaluator {
		VehicleBodyRequirement requirement;

		public VehicleBodyRequirementEvaluator(VehicleBodyRequirement requirement) {
			this.requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem) {
			return profile.Bodies.IsBodyUnlocked(requirement.body) ^ requirement.requireNotHave;
		}
	}
}
