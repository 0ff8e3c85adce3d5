/*
 * The asking player's membership in field 1; member stays null when the reply has no field 1, and
 * Write then omits it.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class GetAllianceMembershipResponse : ProtoItem
	{
		public AllianceMemberTO member;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: member = (AllianceMemberTO)_input.ReadObject(typeof(AllianceMemberTO)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			if (member != null) _output.Write(1, member);
		}
	}
}
