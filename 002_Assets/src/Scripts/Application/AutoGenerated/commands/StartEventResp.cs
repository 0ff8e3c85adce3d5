/*
 * Response carrying a StartEventResult enum, sent as a uint under key 1 and always written.
 */
namespace pelvotro.pangolin.commands{
public class StartEventResp : valvivex.ProtoItem
{
	public StartEventResult result;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			// The cast does no range check, so an unknown number becomes an undefined enum value.
			case 1: result = (StartEventResult)_input.ReadUint(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, (uint)result);
	}
}
}
