/*
 * Request holding a single eventId string under key 1, which Write emits every time, even when it
 * is empty.
 */
namespace pelvotro.pangolin.commands{
public class StartEventReq : valvivex.ProtoItem
{
	public string eventId = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: eventId = _input.ReadString(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, eventId);
	}
}
}
