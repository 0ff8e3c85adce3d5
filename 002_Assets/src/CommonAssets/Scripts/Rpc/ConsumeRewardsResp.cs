/*
 * Holds the reply to a reward claim: one ConsumeRewardResult per entry under key 1, left out on
 * write when the array is null.
 */
namespace pelvotro.pangolin.commands{

/// <summary>How each claimed reward went.</summary>
public class ConsumeRewardsResp : valvivex.ProtoItem
{
	public ConsumeRewardResult[] results = new ConsumeRewardResult[]{};

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: results = (ConsumeRewardResult[])_input.ReadObjects(typeof(ConsumeRewardResult)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		if (results != null) 		_output.Write(1, (valvivex.ProtoItem[])results);
	}
}
}
