namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

/// <summary>Registers the player for a holiday, with the profile as it is once the entry is paid.</summary>
public class StartHolidayReq : valvivex.ProtoItem
{
	public string holidayId = string.Empty;
	[DefaultValue(null)]
	public pangolin_model.UserProfileTO userProfile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: holidayId = _input.ReadString(); break;
			case 2: userProfile = (pangolin_model.UserProfileTO)_input.ReadObject(typeof(pangolin_model.UserProfileTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, holidayId);
		if (userProfile != null) 		_output.Write(2, (valvivex.ProtoItem)userProfile, true);
	}
}
}
