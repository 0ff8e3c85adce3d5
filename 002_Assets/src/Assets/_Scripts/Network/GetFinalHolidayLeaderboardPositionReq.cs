namespace pelvotro.pangolin.commands{

/// <summary>Asks where the player finished in a holiday leaderboard group.</summary>
public class GetFinalHolidayLeaderboardPositionReq : valvivex.ProtoItem
{
	public string leaderboardGroupId = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: leaderboardGroupId = _input.ReadString(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, leaderboardGroupId);
	}
}
}
