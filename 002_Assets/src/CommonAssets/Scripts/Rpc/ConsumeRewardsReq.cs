/*
 * Claims a list of reward ids, written every time even when empty. The profile on key 2 is added
 * only when set. Reading skips any key but 1 and 2.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

/// <summary>Claims rewards the server granted, with the profile they were applied to.</summary>
public class ConsumeRewardsReq : valvivex.ProtoItem
{
	public string[] rewardIds = new string[]{};
	[DefaultValue(null)]
	public pangolin_model.UserProfileTO userProfile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			// Key 1 replaces the whole rewardIds array.
			case 1: rewardIds = _input.ReadStrings(); break;
			case 2: userProfile = (pangolin_model.UserProfileTO)_input.ReadObject(typeof(pangolin_model.UserProfileTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, rewardIds);
		if (userProfile != null) 		_output.Write(2, (valvivex.ProtoItem)userProfile, true);
	}
}
}
