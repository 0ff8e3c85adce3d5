using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

/// <summary>A ConsumeRewardsCommand kept on the device: the rewards to claim and the profile to restore if the claim fails.</summary>
public class PersistedConsumeRewards : BaseCommsPersistence
{
	public Reward[] rewards = new Reward[0];
	public UserProfileTO backupProfile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 10: rewards = (Reward[])_input.ReadObjects(typeof(Reward), Reward.ReadAndCreate); break;
			case 11: backupProfile = (UserProfileTO)_input.ReadObject(typeof(UserProfileTO)); break;

			default: base.ReadKey(_key, _input); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		base.Write(_output);
		if (rewards != null) 		_output.Write(10, (valvivex.ProtoItem[])rewards);
		if (backupProfile != null) 		_output.Write(11, (valvivex.ProtoItem)backupProfile, true);
	}
}
