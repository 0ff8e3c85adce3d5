/*
 * Holds the reply to a consumed purchase: key 1 carries the per-purchase results and key 2 the
 * granted rewards, both as item arrays.
 */
namespace pelvotro.pangolin.commands{
using pangolin_config = pelvotro.pangolin.config;

/// <summary>The server's verdict on each purchase in a receipt, and the rewards the accepted ones grant.</summary>
public class ConsumePurchaseResp : valvivex.ProtoItem
{
	public ConsumePurchaseResult[] consumedPurchaseResults = new ConsumePurchaseResult[]{};
	public pangolin_config.Reward[] rewards = new pangolin_config.Reward[]{};

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: consumedPurchaseResults = (ConsumePurchaseResult[])_input.ReadObjects(typeof(ConsumePurchaseResult)); break;
			// Rewards are built through Reward.ReadAndCreate, unlike the results on key 1, which
			// are read by type alone.
			case 2: rewards = (pangolin_config.Reward[])_input.ReadObjects(typeof(pangolin_config.Reward), pangolin_config.Reward.ReadAndCreate); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		// A null array is skipped on write; both fields start out as empty arrays.
		if (consumedPurchaseResults != null) 		_output.Write(1, (valvivex.ProtoItem[])consumedPurchaseResults);
		if (rewards != null) 		_output.Write(2, (valvivex.ProtoItem[])rewards);
	}
}
}
