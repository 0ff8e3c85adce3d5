/*
 * Wire form of one alliance membership: alliance id as field 1, role as an int in field 2, member
 * data in field 3, which Write omits when null.
 */
using pelvotro.alliances.commands;
using valvivex;

namespace pelvotro.alliances.model
{
	// A player's membership of an alliance (or a request to join one: no role yet).
	public class AllianceMemberTO : ProtoItem
	{
		public string allianceId = string.Empty;
		public AllianceRole role;
		public AllianceMemberDataTO data;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: allianceId = _input.ReadString(); break;
				// The int is cast without a check, so a value outside AllianceRole is kept as an
				// unnamed enum value.
				case 2: role = (AllianceRole)_input.ReadInt(); break;
				case 3: data = (AllianceMemberDataTO)_input.ReadObject(typeof(AllianceMemberDataTO)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, allianceId);
			_output.Write(2, (int)role);
			if (data != null)
			{
				_output.Write(3, data);
			}
		}
	}
}
