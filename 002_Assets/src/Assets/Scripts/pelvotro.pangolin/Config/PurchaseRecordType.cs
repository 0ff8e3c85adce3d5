/*
 * The kind of id a purchase record keys on: a shop item or an IAP chest.
 */
namespace pelvotro.pangolin.config
{
	public enum PurchaseRecordType
	{
		ShopItemId,
		IAPChestId,
	}
}
