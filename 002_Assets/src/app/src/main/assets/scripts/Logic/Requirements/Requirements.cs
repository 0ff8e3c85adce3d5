/*
 * Evaluates requirement lists against a player profile and a shop item by sending each requirement
 * to the evaluator for its concrete type. AreValid and IsValid are the entry points, and
 * RequirementIsValid does the dispatch. The OrList evaluator calls back into AreValid for its
 * children, so nested lists recurse through here. FindAllRequirementsOfType collects matching
 * requirements, also inside OR lists, and ShowCantAffordDialog queues the shop prompt.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using Logic.Requirements;

namespace Logic.Requirements {
	public class Requirements {
		public static bool AreValid(Requirement[] requirements, IPlayerProfile profile,
			ShopItemTemplate shopItemTemplate) {

			// All non-null requirements must pass; evaluation stops at the first failure, and an
			// empty or all-null array passes.
			foreach (Requirement requirement in requirements) {
				if (requirement == null) {
					continue;
				}

				if (!RequirementIsValid(requirement, profile, shopItemTemplate)) {
					return false;
				}
			}
			return true;
		}

		public static bool IsValid(Requirement req, IPlayerProfile profile, ShopItemTemplate shopItemTemplate) {
			// A null requirement counts as passing.
			return req == null || RequirementIsValid(req, profile, shopItemTemplate);
		}
		
		public static List<T> FindAllRequirementsOfType<T>(Requirement[] requirements, List<T> output = null)
			where T : Requirement {
			// Results are appended to the caller's list when one is given, which lets the
			// recursive calls fill a single list.
			if (output == null) {
				output = new List<T>();
			}

			Type t = typeof (T);
			for (var i = 0; i < requirements.Length; i++) {
				var req = requirements[i];
				// IsAssignableFrom also matches subclasses of T.
				if (t.IsAssignableFrom(req.GetType())) {
					output.Add(req as T);
				}

				// An OR list is both tested itself and searched, so with T as Requirement the list
				// and all its children are returned.
				var orReq = req as OrListRequirement;
				if (orReq != null) {
					FindAllRequirementsOfType(orReq.Requirements, output);
				}
			}
			return output;
		}

		private static bool RequirementIsValid(Requirement requirement, IPlayerProfile profile,
			ShopItemTemplate shopItemTemplate) {
			// Casts are tried in this order and the first match decides, so a type deriving from
			// an earlier one would go to the earlier evaluator.
			var statReq = requirement as StatRequirement;
			if (statReq != null) {
				return new StatRequirementEvaluator(statReq).IsValid(profile, shopItemTemplate);
			}

			var dateReq = requirement as DateTimeRequirement;
			if (dateReq != null) {
				return new DateTimeRequirementEvaluator(dateReq).IsValid(profile, shopItemTemplate);
			}

			var orList = requirement as OrListRequirement;
			if (orList != null) {
				return new OrListRequirementEvaluator(orList).IsValid(profile, shopItemTemplate);
			}

			var regionReq = requirement as RegionRequirement;
			if (regionReq != null) {
				return new RegionRequirementEvaluator(regionReq).IsValid(profile, shopItemTemplate);
			}

			var langReq = requirement as LanguageRequirement;
			if(langReq != null) {
				return new LanguageRequirementEvaluator(langReq).IsValid(profile, shopItemTemplate);
			}

			var daysForLastPurchaseReq = requirement as DaysSincePurchaseRequirement;
			if (daysForLastPurchaseReq != null) {
				return new DaysSincePurchaseRequirementEvaluator(daysForLastPurchaseReq).IsValid(profile, shopItemTemplate);
			}

			var daysForLoginReq = requirement as DaysSinceLoginRequirement;
			if (daysForLoginReq != null) {
				return new DaysSinceLoginRequirementEvaluator(daysForLoginReq).IsValid(profile, shopItemTemplate);
			}
			
			var purchaseLimitReq = requirement as PurchaseLimitRequirement;
			if (purchaseLimitReq != null) {
				return new PurchaseLimitRequirementEvaluator(purchaseLimitReq).IsValid(profile, shopItemTemplate);
			}
			
			var environmentRequirement = requirement as EnvironmentRequirement;
			if(environmentRequirement != null) {
				return new EnvironmentRequirementEvaluator(environmentRequirement).IsValid(profile, shopItemTemplate);
			}
			
			var featureRequirement = requirement as FeatureFlagRequirement;
			if( featureRequirement != null) {
				return new FeatureRequirementEvaluator(featureRequirement).IsValid(profile, shopItemTemplate);
			}

			var vehicleBodyRequirement = requirement as VehicleBodyRequirement;
			if(vehicleBodyRequirement != null) {
				return new VehicleBodyRequirementEvaluator(vehicleBodyRequirement).IsValid(profile, shopItemTemplate);
			}
			
			// A requirement type with no case here throws instead of passing or failing.
			throw new RequirementEvaluatorNotFoundException(requirement);
		}

		public static void ShowCantAffordDialog(string purchaseSource) {
			// Uses the app's shared sequence runner.
			ShowCantAffordDialog(purchaseSource, App.Instance.SequenceRunner);
		}

		public static void ShowCantAffordDialog(string purchaseSource, SequenceRunner sequenceRunner) {
			// Message and button text come from Lang.Tran keys, each passed with an English
			// default; confirming opens the shop with the given purchase source.
			ConfirmDialog.Parameters parameters = new ConfirmDialog.Parameters(Lang.Tran("shop-cantafford-message",
					"You can't afford this item."),
					Lang.Tran("shop-cantafford-goshopbutton", "Go to shop"),
					() => App.Instance.OpenShopMenu(purchaseSource));
			ConfirmDialog.AppendSequence(parameters, sequenceRunner);
		}
	}
	
	public class RequirementEvaluatorNotFoundException : Exception
	{
		public RequirementEvaluatorNotFoundException(Requirement requirement)
			: base(string.Format("Could not find evaluator for requirement of type {0}", requirement.GetType().Name)) {

		}
	}
}
