/*
 * Request carrying deviceCinta, a language and a client version string. deviceCinta under key 1 is
 * always written. language and clientVersion are written only when non-empty, so an empty value is
 * sent as a missing key and the reader keeps the empty default.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;

public class SyncReq : valvivex.ProtoItem
{
	public string deviceCinta = string.Empty;
	[DefaultValue("")]
	public string language = string.Empty;
	[DefaultValue("")]
	public string clientVersion = string.Empty;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: deviceCinta = _input.ReadString(); break;
			case 2: language = _input.ReadString(); break;
			case 3: clientVersion = _input.ReadString(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, deviceCinta);
		if (!string.IsNullOrEmpty(language)) 		_output.Write(2, language);
		if (!string.IsNullOrEmpty(clientVersion)) 		_output.Write(3, clientVersion);
	}
}
}
