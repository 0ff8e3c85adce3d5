/*
 * Holds one reward's outcome on the wire: rewardId on key 1 and the status, sent as a uint, on key
 * 2, both always written.
 */
namespace pelvotro.pangolin.commands{

/// <summary>The server's answer for one claimed reward.</summary>
public class ConsumeRewardResult : valvivex.ProtoItem
{
	public string rewardId = string.Empty;
	public ConsumeRewardResultStatus result;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: rewardId = _input.ReadString(); break;
			// A status number unknown to ConsumeRewardResultStatus still casts.
			case 2: result = (ConsumeRewardResultStatus)_input.ReadUint(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, rewardId);
		_output.Write(2, (uint)result);
	}
}
}
