namespace pelvotro.pangolin.commands{
using pangolin_model = pelvotro.pangolin.model;

/// <summary>A page of a holiday leaderboard group and the token of the next page (none: the last page).</summary>
public class GetHolidayLeaderboardResp : valvivex.ProtoItem
{
	public pangolin_model.LeagueRoomEntryTO[] players = new pangolin_model.LeagueRoomEntryTO[]{};
	public string nextPageToken = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: players = (pangolin_model.LeagueRoomEntryTO[])_input.ReadObjects(typeof(pangolin_model.LeagueRoomEntryTO)); break;
			case 2: nextPageToken = _input.ReadString(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		if (players != null) 		_output.Write(1, (valvivex.ProtoItem[])players);
		if (!string.IsNullOrEmpty(nextPageToken)) 		_output.Write(2, nextPageToken);
	}
}
}
