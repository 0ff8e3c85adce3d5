/*
 * Reads and writes a leaderboard request as protocol fields 1 to 4.
 */
namespace pelvotro.pangolin.commands{
using pangolin_model = pelvotro.pangolin.model;

/// <summary>Asks for count entries of a leaderboard from offset (0: the top), and the player's own rank when asked.</summary>
public class GetLeaderboardReq : valvivex.ProtoItem
{
	public pangolin_model.LeaderboardType leaderboardType = pangolin_model.LeaderboardType.Global;
	public int offset;
	public int count;
	public bool includeMyPosition;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: leaderboardType = (pangolin_model.LeaderboardType)_input.ReadUint(); break;
			case 2: offset = _input.ReadInt(); break;
			case 3: count = _input.ReadInt(); break;
			case 4: includeMyPosition = _input.ReadBool(); break;

			// Any other key is skipped rather than failing the read.
			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, (uint)leaderboardType);
		_output.Write(2, offset);
		_output.Write(3, count);
		// The flag is written only when it is true; a missing field 4 reads back as the default,
		// false.
		if (includeMyPosition) 		_output.Write(4, includeMyPosition);
	}
}
}
