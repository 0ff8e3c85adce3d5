/*
 * Response holding a StartPurchaseResult enum under key 1, read as a uint and cast back without a
 * range check, and always written.
 */
namespace pelvotro.pangolin.commands{
public class StartPurchaseResp : valvivex.ProtoItem
{
	public StartPurchaseResult result;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: result = (StartPurchaseResult)_input.ReadUint(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, (uint)result);
	}
}
}
