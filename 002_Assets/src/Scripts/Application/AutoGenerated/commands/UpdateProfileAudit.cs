/*
 * Message pairing deviceCinta with an optional UserProfileTO. Keys follow the write order, not the
 * field declaration order. deviceCinta is key 1 and always written; userProfile is key 2 and
 * written only when not null.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

public class UpdateProfileAudit : valvivex.ProtoItem
{
	[DefaultValue(null)]
	public pangolin_model.UserProfileTO userProfile = null;
	public string deviceCinta = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: deviceCinta = _input.ReadString(); break;
			case 2: userProfile = (pangolin_model.UserProfileTO)_input.ReadObject(typeof(pangolin_model.UserProfileTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, deviceCinta);
		if (userProfile != null) 		_output.Write(2, (valvivex.ProtoItem)userProfile, true);
	}
}
}
