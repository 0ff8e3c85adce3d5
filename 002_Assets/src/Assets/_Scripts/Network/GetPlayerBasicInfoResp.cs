/*
 * Carries account summaries as one item list at key 1, each element read as a BasicPlayerInfo.
 */
namespace pelvotro.pangolin.commands{

/// <summary>A summary of each account asked for that the server knows.</summary>
public class GetPlayerBasicInfoResp : valvivex.ProtoItem
{
	public BasicPlayerInfo[] profiles = new BasicPlayerInfo[]{};

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: profiles = (BasicPlayerInfo[])_input.ReadObjects(typeof(BasicPlayerInfo)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		// A null array writes nothing, and a reader then keeps the empty default rather than null.
		if (profiles != null) 		_output.Write(1, (valvivex.ProtoItem[])profiles);
	}
}
}
