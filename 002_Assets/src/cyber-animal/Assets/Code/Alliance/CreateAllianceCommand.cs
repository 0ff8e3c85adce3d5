/*
 * Creates an alliance on the server from a locally built alliance object and its founding member,
 * then fills the local object from the server's reply. The request carries the alliance info and
 * type, plus a player record built from the member's clide and name. On success the alliance is
 * loaded, the founder is added, the optional callback runs, and an AllianceCreated event is fired
 * on the shared alliance event bus.
 */
using System;
using pelvotro.pangolin.events;
using pelvotro.alliances;
using pelvotro.alliances.rpc;
using pelvotro.pangolin.model;
using pelvotro.rpc;

namespace pelvotro.pangolin.alliances
{
    public class CreateAllianceCommand : AbstractRpcCommand<CreateAllianceRequest, CreateAllianceResponse>
    {
        private readonly IAlliance alliance;
        private readonly IAllianceMember allianceMember;
        private readonly Action onSuccess;
        private readonly AllianceCommandErrorHandle onError;

        public CreateAllianceCommand(IAlliance alliance, IAllianceMember member, pelvotro.alliances.model.AllianceMemberDataTO memberData, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            this.alliance = alliance;
            this.allianceMember = member;
            this.onSuccess = onSuccess;
            this.onError = onError;
        }

        public override int RpcTypeCode
        {
            get
            {
                return 14;
            }
        }

        public override bool ReceivedError(RpcError error)
        {
            bool result = base.ReceivedError(error);
            if (this.onError != null)
            {
                this.onError(error.code, error.message);
            }
            return result;
        }

        protected override void PopulateRequest(CreateAllianceRequest request)
        {
            request.info = alliance.Info;
            request.type = alliance.Type;
            // Only the clide and name of the founder are sent; the member's other fields stay
            // local.
            request.player = new PangolinAlliancePlayerTO()
            {
                clide = allianceMember.Clide,
                name = allianceMember.Name
            };
        }

        protected override void HandleResponse(CreateAllianceResponse response)
        {
            // Load runs before AddMember so the founder is added to the alliance as the server
            // returned it; both the callback and the event then see the alliance with the founder
            // in it.
            alliance.Load(response.alliance);
            alliance.AddMember(allianceMember);

            if (onSuccess != null)
                onSuccess();
            
            AllianceEventBus.EventBus.Fire(new AllianceCreated()
            {
                alliance = alliance
            });
        }
    }
}
