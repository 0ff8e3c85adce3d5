/*
 * Carries the final-position answer: result as a uint at key 1, rank as an int at 2 and score as a
 * long at 3, all three always written.
 */
namespace pelvotro.pangolin.commands{

/// <summary>The player's final rank (from 1) and score in a holiday leaderboard group.</summary>
public class GetFinalHolidayLeaderboardPositionResp : valvivex.ProtoItem
{
	public FinalHolidayLeaderboardPositionResult result;
	public int finalPosition;
	public long finalScore;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			// Without key 1 result stays 0 (Unknown), and missing rank or score stay 0, so check
			// result before reading them.
			case 1: result = (FinalHolidayLeaderboardPositionResult)_input.ReadUint(); break;
			case 2: finalPosition = _input.ReadInt(); break;
			case 3: finalScore = _input.ReadLong(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, (uint)result);
		_output.Write(2, finalPosition);
		_output.Write(3, finalScore);
	}
}
}
