/*
 * Reads and writes the server's answer to a holiday registration, with the group id as field 1 and
 * the end time as field 2 in Unix milliseconds.
 */
namespace pelvotro.pangolin.commands{
using System;

/// <summary>The leaderboard group the player was put in and when it ends (none: not registered).</summary>
public class StartHolidayResp : valvivex.ProtoItem
{
	public string leaderboardGroupId = string.Empty;
	/// <summary>
	/// Stays null when the answer carries no field 2.
	/// </summary>
	public DateTime? leaderboardGroupEndTime = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: leaderboardGroupId = _input.ReadString(); break;
			case 2: leaderboardGroupEndTime = DateUtils.UnixMsToDateTime(_input.ReadLong()); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		// An empty id or absent end time is left out, so reading it back gives the defaults again.
		if (!string.IsNullOrEmpty(leaderboardGroupId)) 		_output.Write(1, leaderboardGroupId);
		if (leaderboardGroupEndTime.HasValue) 		_output.Write(2, DateUtils.DateTimeToUnixMs(leaderboardGroupEndTime.Value));
	}
}
}
