/*
 * Event value that carries the id of the shop item that was activated.
 */
namespace pelvotro.pangolin.events
{
	public struct ShopItemActivatedEvent {
		public string shopItemId;
	}
}
