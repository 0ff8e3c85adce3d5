/*
 * Carries an account summary over the wire: ReadKey fills one field per numbered key as it
 * arrives, and Write emits the same keys 1 to 4, so a field's number must match in both methods.
 */
namespace pelvotro.pangolin.commands{
using System.Collections.Generic;
using System.ComponentModel;
using pangolin_config = pelvotro.pangolin.config;

/// <summary>Enough of an account to recognise it by: name, picture and resources (cash, crypto, rank, xp).</summary>
public class BasicPlayerInfo : valvivex.ProtoItem
{
	public string serverClide = string.Empty;
	[DefaultValue("")]
	public string name = string.Empty;
	[DefaultValue("")]
	public string profileImage = string.Empty;
	public List<pangolin_config.Resource> resources = new List<pangolin_config.Resource>();

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 1: serverClide = _input.ReadString(); break;
			case 2: name = _input.ReadString(); break;
			case 3: profileImage = _input.ReadString(); break;
			// AddRange appends, so reading twice into one instance piles up resources rather than
			// replacing them.
			case 4: resources.AddRange((pangolin_config.Resource[])_input.ReadObjects(typeof(pangolin_config.Resource))); break;

			default: _input.Skip(); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		_output.Write(1, serverClide);
		// Empty name and picture are left out, but the clide at key 1 is written even when empty.
		if (!string.IsNullOrEmpty(name)) 		_output.Write(2, name);
		if (!string.IsNullOrEmpty(profileImage)) 		_output.Write(3, profileImage);
		if (resources != null) 		_output.Write(4, (valvivex.ProtoItem[])resources.ToArray());
	}
}
}
