namespace pelvotro.pangolin.commands{

/// <summary>Tells the server that a restore of purchases has finished; the request has no fields.</summary>
public class CompleteRestoreAudit : valvivex.ProtoItem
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
