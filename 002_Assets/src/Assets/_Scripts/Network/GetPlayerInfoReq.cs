namespace pelvotro.pangolin.commands{

/// <summary>Asks for the public details of the players with these clides.</summary>
public class GetPlayerInfoReq : valvivex.ProtoItem
{
	public string[] Clides = new string[]{};

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: Clides = _input.ReadStrings(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, Clides);
	}
}
}
