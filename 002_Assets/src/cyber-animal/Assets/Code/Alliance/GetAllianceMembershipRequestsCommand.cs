/*
 * Fetches one page of an alliance's membership requests. The request names the alliance and a page
 * token. The response's requests and next-page token are loaded into that same alliance object,
 * which onSuccess then receives.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class GetAllianceMembershipRequestsCommand : AllianceRpcCommand<GetAllianceMembershipRequestsRequest, GetAllianceMembershipRequestsResponse>
    {
        private readonly IAlliance alliance;
        private readonly string pageToken;
        private readonly Action<IAlliance> onSuccess;

        public GetAllianceMembershipRequestsCommand(IAlliance alliance, string pageToken, Action<IAlliance> onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.alliance = alliance;
            this.pageToken = pageToken;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(GetAllianceMembershipRequestsRequest request)
        {
            request.allianceId = alliance.Id;
            // A null pageToken goes out as an empty string, so this field is never null.
            request.pageToken = pageToken ?? string.Empty;
        }

        protected override void HandleResponse(GetAllianceMembershipRequestsResponse response)
        {
            alliance.LoadMembershipRequests(response.requests, response.nextPageToken);

            if (onSuccess != null)
                onSuccess(alliance);
        }
    }
}
