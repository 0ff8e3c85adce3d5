using valvivex;

namespace pelvotro.alliances.rpc
{
	// The server answers for the player who asks.
	public class GetAllianceMembershipRequest : ProtoItem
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
