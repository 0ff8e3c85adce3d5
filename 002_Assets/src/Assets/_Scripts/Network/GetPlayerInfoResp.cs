/*
 * Carries player details as one item list at key 1, each element read as a LeagueRoomPlayerInfoTO,
 * written only when the array is not null.
 */
namespace pelvotro.pangolin.commands{
using pangolin_model = pelvotro.pangolin.model;

/// <summary>The public details of the players asked for.</summary>
public class GetPlayerInfoResp : valvivex.ProtoItem
{
	/// <summary>
	/// Starts empty rather than null, so a response without key 1 can still be iterated directly.
	/// </summary>
	public pangolin_model.LeagueRoomPlayerInfoTO[] PlayerInfos = new pangolin_model.LeagueRoomPlayerInfoTO[]{};

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: PlayerInfos = (pangolin_model.LeagueRoomPlayerInfoTO[])_input.ReadObjects(typeof(pangolin_model.LeagueRoomPlayerInfoTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		if (PlayerInfos != null) 		_output.Write(1, (valvivex.ProtoItem[])PlayerInfos);
	}
}
}
