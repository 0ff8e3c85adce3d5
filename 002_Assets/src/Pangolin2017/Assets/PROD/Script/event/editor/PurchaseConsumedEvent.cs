/*
 * Event value for a consumed purchase, carrying chest, shop item and SKU ids.
 */
namespace pelvotro.pangolin.events
{
	public struct PurchaseConsumedEvent {
		public string chestId;
		public string shopItemId;
		public string skuId;
	}
}
