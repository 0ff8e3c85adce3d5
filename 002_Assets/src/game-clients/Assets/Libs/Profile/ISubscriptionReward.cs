/*
 * A subscription reward: its order id and the subscription config, given both as an object and by
 * id.
 */
namespace pelvotro.pangolin.config
{
	public interface ISubscriptionReward
	{
		string OrderId { get; }
		SubscriptionConfig SubscriptionConfig { get; }
		string SubscriptionConfigId { get; }
	}
}
