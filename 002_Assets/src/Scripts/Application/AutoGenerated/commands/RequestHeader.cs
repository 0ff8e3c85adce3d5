/*
 * Header sent with requests, carrying two config version strings, optional analytics data and a
 * long client time value. Write leaves out any field still at its default (empty string, null or
 * zero). A reader that never sees a key therefore keeps the matching field initializer, so
 * defaults survive a round trip.
 */
namespace pelvotro.pangolin.commands{
using System.ComponentModel;
using pangolin_model = pelvotro.pangolin.model;

public class RequestHeader : valvivex.ProtoItem
{
	[DefaultValue("")]
	public string gameConfigVersion = string.Empty;
	[DefaultValue("")]
	public string langConfigVersion = string.Empty;
	[DefaultValue(null)]
	public pangolin_model.AnalyticsDataTO analyticsData = null;
	[DefaultValue(0L)]
	public long clientUtcTimeMs = 0;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: gameConfigVersion = _input.ReadString(); break;
			case 2: langConfigVersion = _input.ReadString(); break;
			case 3: analyticsData = (pangolin_model.AnalyticsDataTO)_input.ReadObject(typeof(pangolin_model.AnalyticsDataTO)); break;
			// Key 4 is read with ReadLongZ and written with WriteZ. Changing one of them without
			// the other breaks the match for this key.
			case 4: clientUtcTimeMs = _input.ReadLongZ(); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		if (!string.IsNullOrEmpty(gameConfigVersion)) 		_output.Write(1, gameConfigVersion);
		if (!string.IsNullOrEmpty(langConfigVersion)) 		_output.Write(2, langConfigVersion);
		if (analyticsData != null) 		_output.Write(3, (valvivex.ProtoItem)analyticsData, true);
		if (clientUtcTimeMs != 0) 		_output.WriteZ(4, clientUtcTimeMs);
	}
}
}
