/*
 * Fetches one page of a holiday leaderboard group. Entries and HasFollowUp read straight from the
 * stored Response, not from fields copied in HandleResponse. A caller pages through the board by
 * checking HasFollowUp and running the command that MakeFollowUp builds with the server's next
 * page token.
 */
using pelvotro.pangolin.commands;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.network
{
    public class GetHolidayLeaderboardCommand : AbstractGameServiceRpc<GetHolidayLeaderboardReq, GetHolidayLeaderboardResp>
    {
        private string leaderboardGroupId;
        private string pageToken;

        public GetHolidayLeaderboardCommand(string leaderboardGroupId, string pageToken = null)
        {
            this.leaderboardGroupId = leaderboardGroupId;
            this.pageToken = pageToken;
        }

        public override RpcType RpcEnumType { get { return RpcType.GET_HOLIDAY_LEADERBOARD; } }

        public bool HasFollowUp
        {
            // A null or empty nextPageToken marks the last page.
            get { return Response != null && !string.IsNullOrEmpty(Response.nextPageToken); }
        }

        public LeagueRoomEntryTO[] Entries
        {
            // Null before a response arrives.
            get { return Response != null ? Response.players : null; }
        }

        protected override void PopulateRequest(GetHolidayLeaderboardReq request)
        {
            request.leaderboardGroupId = leaderboardGroupId;
            request.pageToken = pageToken;
            // Player info is never requested, so entries may need a separate player-info lookup.
            request.includePlayerInfo = false;
        }

        /// <summary>
        /// Left empty because every value is read lazily from Response.
        /// </summary>
        protected override void HandleResponse(GetHolidayLeaderboardResp response)
        {
        }

        /// <summary>
        /// Dereferences Response, so call it only after HasFollowUp returns true. The new command
        /// keeps the same group id.
        /// </summary>
        public GetHolidayLeaderboardCommand MakeFollowUp()
        {
            return new GetHolidayLeaderboardCommand(leaderboardGroupId, Response.nextPageToken);
        }

        #region Object Overrides

        public override string ToString()
        {
            // Shows "?" when no call status exists yet.
            return "[GetHolidayLeaderboardCommand " + (CallStatus != null ? CallStatus.Status.ToString() : "?") + " " + leaderboardGroupId + " page=" + pageToken + "]";
        }

        #endregion
    }

}
