namespace pelvotro.pangolin.commands{

/// <summary>Asks for a page of a holiday leaderboard group (the first page without a page token).</summary>
public class GetHolidayLeaderboardReq : valvivex.ProtoItem
{
	public string leaderboardGroupId = string.Empty;
	public string pageToken = string.Empty;
	public bool includePlayerInfo;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: leaderboardGroupId = _input.ReadString(); break;
			case 2: pageToken = _input.ReadString(); break;
			case 3: includePlayerInfo = _input.ReadBool(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, leaderboardGroupId);
		if (!string.IsNullOrEmpty(pageToken)) 		_output.Write(2, pageToken);
		if (includePlayerInfo) 		_output.Write(3, includePlayerInfo);
	}
}
}
