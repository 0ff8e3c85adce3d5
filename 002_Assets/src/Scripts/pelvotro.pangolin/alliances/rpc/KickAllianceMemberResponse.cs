/*
 * Empty answer to kicking a member: every field read is skipped and nothing is written.
 */
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class KickAllianceMemberResponse : ProtoItem
	{
		protected override void ReadKey(int _key, ProtoInput _input)
		{
			_input.Skip();
		}

		public override void Write(ProtoOutput _output)
		{
		}
	}
}
