/*
 * Response returning an optional LeagueRoomTO under key 1. Write skips a null room, so reading a
 * message without key 1 leaves leagueRoom null. Other incoming keys are skipped.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

public class UpdateLeagueRoomResp : valvivex.ProtoItem
{
	[DefaultValue(null)]
	public pangolin_model.LeagueRoomTO leagueRoom = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: leagueRoom = (pangolin_model.LeagueRoomTO)_input.ReadObject(typeof(pangolin_model.LeagueRoomTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		if (leagueRoom != null) 		_output.Write(1, (valvivex.ProtoItem)leagueRoom, true);
	}
}
}
