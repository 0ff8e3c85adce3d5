/*
 * Event value that carries the id of the shop item that was removed.
 */
namespace pelvotro.pangolin.events
{
	public struct ShopItemRemovedEvent {
		public string shopItemId;
	}
}
