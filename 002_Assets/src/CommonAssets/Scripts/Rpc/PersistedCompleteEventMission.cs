using pelvotro.pangolin.model;

/// <summary>A CompleteEventMissionRpcCommand kept on the device: the event, its mission and the profile it was completed in.</summary>
public class PersistedCompleteEventMission : BaseCommsPersistence
{
	public string eventId = string.Empty;
	public string missionId = string.Empty;
	public UserProfileTO userProfile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 10: eventId = _input.ReadString(); break;
			case 11: missionId = _input.ReadString(); break;
			case 12: userProfile = (UserProfileTO)_input.ReadObject(typeof(UserProfileTO)); break;

			default: base.ReadKey(_key, _input); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		base.Write(_output);
		_output.Write(10, eventId);
		_output.Write(11, missionId);
		if (userProfile != null) 		_output.Write(12, (valvivex.ProtoItem)userProfile, true);
	}
}
