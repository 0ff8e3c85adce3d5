/// <summary>A StartEventMissionRpcCommand kept on the device: the event and the mission started in it.</summary>
public class PersistedStartEventMission : BaseCommsPersistence
{
	public string eventId = string.Empty;
	public string missionId = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 10: eventId = _input.ReadString(); break;
			case 11: missionId = _input.ReadString(); break;

			default: base.ReadKey(_key, _input); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		base.Write(_output);
		_output.Write(10, eventId);
		_output.Write(11, missionId);
	}
}
