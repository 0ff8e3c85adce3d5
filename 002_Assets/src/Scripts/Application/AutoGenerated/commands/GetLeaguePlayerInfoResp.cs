/*
 * Response holding an array of LeagueRoomEntryTO read from key 1; other incoming keys are skipped.
 */
namespace pelvotro.pangolin.commands{
using pangolin_model = pelvotro.pangolin.model;

public class GetLeaguePlayerInfoResp : valvivex.ProtoItem
{
	public pangolin_model.LeagueRoomEntryTO[] Players = new pangolin_model.LeagueRoomEntryTO[]{};

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: Players = (pangolin_model.LeagueRoomEntryTO[])_input.ReadObjects(typeof(pangolin_model.LeagueRoomEntryTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		// A null array is left out entirely. If key 1 is missing when reading, Players keeps its
		// empty-array initializer.
		if (Players != null) 		_output.Write(1, (valvivex.ProtoItem[])Players);
	}
}
}
