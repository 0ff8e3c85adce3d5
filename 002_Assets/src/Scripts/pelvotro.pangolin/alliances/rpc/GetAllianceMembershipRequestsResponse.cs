/*
 * Server's page of join requests: the requests in field 1 and, in field 2, a token for the next
 * page, the pair IAlliance.LoadMembershipRequests takes.
 */
using pelvotro.alliances.model;
using valvivex;

namespace pelvotro.alliances.rpc
{
	// The requests are the players asking to join (AllianceMemberTO without a role).
	public class GetAllianceMembershipRequestsResponse : ProtoItem
	{
		public AllianceMemberTO[] requests = new AllianceMemberTO[0];
		/// <summary>
		/// Empty by default, and written even when empty.
		/// </summary>
		public string nextPageToken = string.Empty;

		protected override void ReadKey(int _key, ProtoInput _input)
		{
			switch (_key)
			{
				case 1: requests = (AllianceMemberTO[])_input.ReadObjects(typeof(AllianceMemberTO)); break;
				case 2: nextPageToken = _input.ReadString(); break;
				default: _input.Skip(); break;
			}
		}

		public override void Write(ProtoOutput _output)
		{
			_output.Write(1, (ProtoItem[])requests);
			_output.Write(2, nextPageToken);
		}
	}
}
