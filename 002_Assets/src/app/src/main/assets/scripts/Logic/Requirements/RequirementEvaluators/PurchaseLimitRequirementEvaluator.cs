/*
 * Caps how many times the profile may buy an item, looking the item up by shop item id or chest id
 * depending on ItemType.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace Logic.Requirements {
	public struct PurchaseLimitRequirementEvaluator : IRequirementEvaluator
	{
		readonly PurchaseLimitRequirement _requirement;

		public PurchaseLimitRequirementEvaluator(PurchaseLimitRequirement requirement)
		{
			_requirement = requirement;
		}

		public bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem)
		{
			// A MaxPurchases of zero or less means no limit.
			if (_requirement.MaxPurchases <= 0)
			{
				return true;
			}

			string id = null;
			switch(_requirement.ItemType)
			{
				case PurchaseRecordType.ShopItemId:
					id = shopItem.Id;
					break;
				case PurchaseRecordType.IAPChestId:
					id = shopItem.Chest_id;
					break;
				// Any other ItemType throws instead of passing or failing.
				default:
					throw new ArgumentException(
						string.Format(
							"{0} is Not recognized in PurchaseLimitRequirementEvaluator", _requirement.ItemType.ToString()));
			}
			
			var purchaseRecord = profile.PurchaseRecords.GetPurchaseRecord(id, _requirement.ItemType);
			// No purchase record for the id passes.
			if (purchaseRecord == null)
			{
				return true;
			}

			// Example: with MaxPurchases 3, a count of 2 passes and a count of 3 fails.
			return (purchaseRecord.PurchaseCount < _requirement.MaxPurchases);
		}
	}
}
