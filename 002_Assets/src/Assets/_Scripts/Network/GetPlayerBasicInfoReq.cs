namespace pelvotro.pangolin.commands{

/// <summary>Asks for a summary of the accounts with these clides (the accounts a login conflict offers).</summary>
public class GetPlayerBasicInfoReq : valvivex.ProtoItem
{
	public string[] clides = new string[]{};

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: clides = _input.ReadStrings(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, clides);
	}
}
}
