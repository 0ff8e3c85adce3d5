/*
 * Holds the wire form of a mission-completion request. ReadKey maps key 1 to eventId, key 2 to
 * missionId and key 3 to the nested profile, and skips any other key so a message with extra
 * fields still reads.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

/// <summary>Tells the server a live event's mission was completed, with the profile it was completed in.</summary>
public class CompleteEventMissionReq : valvivex.ProtoItem
{
	public string eventId = string.Empty;
	public string missionId = string.Empty;
	[DefaultValue(null)]
	public pangolin_model.UserProfileTO userProfile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: eventId = _input.ReadString(); break;
			case 2: missionId = _input.ReadString(); break;
			case 3: userProfile = (pangolin_model.UserProfileTO)_input.ReadObject(typeof(pangolin_model.UserProfileTO)); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		// Both ids are written even when empty, while the profile is left out when null.
		_output.Write(1, eventId);
		_output.Write(2, missionId);
		if (userProfile != null) 		_output.Write(3, (valvivex.ProtoItem)userProfile, true);
	}
}
}
