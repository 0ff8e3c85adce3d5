/*
 * Request carrying a tierId string and an optional UserProfileTO. tierId is always written under
 * key 1. The profile goes under key 2 only when set, and reading leaves it null when key 2 is
 * absent.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

public class UpdateLeagueRoomReq : valvivex.ProtoItem
{
	public string tierId = string.Empty;
	[DefaultValue(null)]
	public pangolin_model.UserProfileTO profile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: tierId = _input.ReadString(); break;
			case 2: profile = (pangolin_model.UserProfileTO)_input.ReadObject(typeof(pangolin_model.UserProfileTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, tierId);
		if (profile != null) 		_output.Write(2, (valvivex.ProtoItem)profile, true);
	}
}
}
