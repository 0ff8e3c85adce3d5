namespace pelvotro.pangolin.commands{

/// <summary>The server took the completed mission; the answer has no data.</summary>
public class CompleteEventMissionResp : valvivex.ProtoItem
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
