/*
 * Message with no fields: reading skips every key it meets and Write emits nothing.
 */
namespace pelvotro.pangolin.commands{
public class PingReq : valvivex.ProtoItem
{

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
	}
}
}
