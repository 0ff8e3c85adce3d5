/*
 * An alliance's members from the server in field 1; starts as an empty array, so a reply without
 * members leaves it empty, not null.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class GetAllianceMembersResponse : ProtoItem
	{
		public AllianceMemberTO[] members = new AllianceMemberTO[0];

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: members = (AllianceMemberTO[])_input.ReadObjects(typeof(AllianceMemberTO)); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, (ProtoItem[])members);
		}
	}
}
