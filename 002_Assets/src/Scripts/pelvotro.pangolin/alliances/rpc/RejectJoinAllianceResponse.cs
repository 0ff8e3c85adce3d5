/*
 * Server's answer to rejecting a join request: one result code in field 1, with any other field
 * skipped.
 */
using valvivex;

namespace pelvotro.alliances.rpc
{
	public class RejectJoinAllianceResponse : ProtoItem
	{
		public RejectJoinAllianceResult result;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: result = (RejectJoinAllianceResult)_input.ReadInt(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, (int)result);
		}
	}
}
