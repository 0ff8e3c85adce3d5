/*
 * Asks the server for the player's final score and position in a holiday leaderboard group. The
 * fetch result and both values are copied from the response when it arrives.
 */
using pelvotro.pangolin.commands;

namespace pelvotro.pangolin.network
{
    public class GetFinalHolidayLeaderboardPositionCommand : AbstractGameServiceRpc<GetFinalHolidayLeaderboardPositionReq, GetFinalHolidayLeaderboardPositionResp>
    {
        private string leaderboardGroupId;

        public GetFinalHolidayLeaderboardPositionCommand(string leaderboardGroupId)
        {
            this.leaderboardGroupId = leaderboardGroupId;
        }

        /// <summary>
        /// FinalScore and FinalPosition stay 0 until HandleResponse runs. Check FetchResult to tell
        /// a real zero from a failed or pending call.
        /// </summary>
        public long FinalScore { get; private set; }
        public int FinalPosition { get; private set; }

        public FinalHolidayLeaderboardPositionResult FetchResult { get; private set; }

        public override RpcType RpcEnumType
        {
            get { return RpcType.GET_FINAL_HOLIDAY_LEADERBOARD_POSITION; }
        }

        protected override void PopulateRequest(GetFinalHolidayLeaderboardPositionReq request)
        {
            request.leaderboardGroupId = leaderboardGroupId;
        }

        protected override void HandleResponse(GetFinalHolidayLeaderboardPositionResp response)
        {
            FetchResult = response.result;
            FinalScore = response.finalScore;
            FinalPosition = response.finalPosition;
        }
    }
}
