/*
 * Adds the profile as field 10 to the base's persisted fields, and writes it after them.
 */
using pelvotro.pangolin.model;

/// <summary>An UpdateProfileAuditCommand kept on the device: the profile it sends.</summary>
public class PersistedUpdateProfileAudit : BaseCommsPersistence
{
	public UserProfileTO profile = null;

	protected override void ReadKey(int _key, valvivex.ProtoInput _input)
	{
		switch(_key)
		{
			case 10: profile = (UserProfileTO)_input.ReadObject(typeof(UserProfileTO)); break;

			// Every other key goes to the base, so the base's fields still read.
			default: base.ReadKey(_key, _input); break;
		}
	}

	public override void Write(valvivex.ProtoOutput _output)
	{
		base.Write(_output);
		// No field 10 is written when there is no profile.
		if (profile != null) 		_output.Write(10, (valvivex.ProtoItem)profile, true);
	}
}
