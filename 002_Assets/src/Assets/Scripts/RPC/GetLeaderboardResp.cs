namespace pelvotro.pangolin.commands{
using pangolin_model = pelvotro.pangolin.model;

/// <summary>The entries asked for, best first, and the player's own rank from 1 (-1: not asked for or not ranked).</summary>
public class GetLeaderboardResp : valvivex.ProtoItem
{
	public pangolin_model.LeagueRoomEntryTO[] Players = new pangolin_model.LeagueRoomEntryTO[]{};
	public int MyPosition = -1;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: Players = (pangolin_model.LeagueRoomEntryTO[])_input.ReadObjects(typeof(pangolin_model.LeagueRoomEntryTO)); break;
			case 2: MyPosition = _input.ReadIntZ(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		if (Players != null) 		_output.Write(1, (valvivex.ProtoItem[])Players);
		if (MyPosition != -1) 		_output.WriteZ(2, MyPosition);
	}
}
}
