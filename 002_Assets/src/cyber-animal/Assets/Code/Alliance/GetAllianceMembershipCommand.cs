/*
 * Asks for the current player's alliance membership and fills a member object that the caller
 * supplies. This class sets no fields on the request. A GetAllianceMembershipResult event is fired
 * on every response, carrying either the filled member or null when the response has no member.
 */
using pelvotro.pangolin.events;
using pelvotro.alliances;
using pelvotro.alliances.rpc;
using pelvotro.alliances.model;
using pelvotro.rpc;

namespace pelvotro.pangolin.alliances
{
    public class GetAllianceMembershipCommand : AbstractRpcCommand<GetAllianceMembershipRequest, GetAllianceMembershipResponse>
    {
        protected IAllianceMember allianceMember;

        public GetAllianceMembershipCommand(IAllianceMember allianceMember)
        {
            this.allianceMember = allianceMember;
        }

        public override int RpcTypeCode {
            get {
                return 20;
            }
        }

        protected override void PopulateRequest(GetAllianceMembershipRequest request)
        {
        }

        protected override void HandleResponse(GetAllianceMembershipResponse response)
        {
            if (response.member != null)
            {
                allianceMember.PopulateFromTO(response.member);
            }
            else
            {
                // Only this command's reference is cleared, and the caller's object is left as it
                // was, so listeners must check the event's member for null.
                allianceMember = null;
            }

            AllianceEventBus.EventBus.Fire(new GetAllianceMembershipResult()
            {
                allianceMember = allianceMember
            });
        }
    }
}
