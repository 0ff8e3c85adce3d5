/*
 * Request to join an alliance: the alliance id in field 1 and the joining player's membership
 * record in field 2, which is left out when null.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class JoinAllianceRequest : ProtoItem
	{
		public string allianceId = string.Empty;
		public AllianceMemberTO member;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: allianceId = _input.ReadString(); break;
				case 2: member = (AllianceMemberTO)_input.ReadObject(typeof(AllianceMemberTO)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, allianceId);
			if (member != null) _output.Write(2, member);
		}
	}
}
