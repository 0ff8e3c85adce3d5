/*
 * Holds no fields; listeners respond only to its type.
 */
namespace pelvotro.pangolin.events
{
	public struct ShopItemNotificationUpdate
	{
	}
}
