using System.ComponentModel;
using pelvotro.pangolin.model;

/// <summary>
/// What a persisted command keeps on the device while it waits to be sent: the config versions and analytics it
/// was made with, and (in each subclass, from field 10 on) the command's own data.
/// </summary>
public abstract class BaseCommsPersistence : valvivex.ProtoItem
{
	[DefaultValue("")]
	public string gameConfigVersion = string.Empty;
	[DefaultValue("")]
	public string langConfigVersion = string.Empty;
	[DefaultValue(null)]
	public AnalyticsDataTO analyticsData = null;
	[DefaultValue(0L)]
	public long clientUtcTimeMs = 0;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: gameConfigVersion = _input.ReadString(); break;
			case 2: langConfigVersion = _input.ReadString(); break;
			case 3: analyticsData = (AnalyticsDataTO)_input.ReadObject(typeof(AnalyticsDataTO)); break;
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
