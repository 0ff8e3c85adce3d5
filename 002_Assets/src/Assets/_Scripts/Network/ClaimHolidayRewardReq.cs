/*
 * Serialises a reward claim: keys 1 to 3 hold the group id, the reward templates and the profile
 * in both ReadKey and Write, and keys without a case go to Skip.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pelvotro.pangolin.config;
using pangolin_model = pelvotro.pangolin.model;

/// <summary>Claims the rewards of the tier the player finished a holiday's leaderboard group in, with the profile they were applied to.</summary>
public class ClaimHolidayRewardReq : valvivex.ProtoItem
{
	public string leaderboardGroupId = string.Empty;
	public RewardTemplate[] rewards = new RewardTemplate[]{};
	[DefaultValue(null)]
	public pangolin_model.UserProfileTO userProfile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: leaderboardGroupId = _input.ReadString(); break;
			case 2: rewards = (RewardTemplate[])_input.ReadObjects(typeof(RewardTemplate)); break;
			case 3: userProfile = (pangolin_model.UserProfileTO)_input.ReadObject(typeof(pangolin_model.UserProfileTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		// The group id is always written, even when empty; rewards and profile only when not null,
		// so a reader then keeps its empty-array and null defaults.
		_output.Write(1, leaderboardGroupId);
		if (rewards != null) 		_output.Write(2, (valvivex.ProtoItem[])rewards);
		if (userProfile != null) 		_output.Write(3, (valvivex.ProtoItem)userProfile, true);
	}
}
}
