/*
 * Sends the claim-holiday-reward RPC. It carries the leaderboard group id, an updated user profile
 * that the caller supplies, and the rewards being claimed. It then keeps the server's result.
 */
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.network
{
    public class ClaimHolidayRewardCommand : AbstractGameServiceRpc<ClaimHolidayRewardReq, ClaimHolidayRewardResp>
    {
        private string leaderboardGroupId;
        private UserProfileTO newUserProfile;
        private RewardTemplate[] rewards;

        public ClaimHolidayRewardCommand(string leaderboardGroupId, UserProfileTO newUserProfile, RewardTemplate[] rewards)
        {
            this.leaderboardGroupId = leaderboardGroupId;
            this.newUserProfile = newUserProfile;
            this.rewards = rewards;
        }

        /// <summary>
        /// Keeps its default value until HandleResponse runs, so read it only after the call
        /// completes.
        /// </summary>
        public ClaimHolidayRewardResult Result { get; private set; }

        public override RpcType RpcEnumType
        {
            get { return RpcType.CLAIM_HOLIDAY_REWARD; }
        }

        /// <summary>
        /// The request holds the same array and profile references that were passed to the
        /// constructor.
        /// </summary>
        protected override void PopulateRequest(ClaimHolidayRewardReq request)
        {
            request.rewards = rewards;
            request.userProfile = newUserProfile;
            request.leaderboardGroupId = leaderboardGroupId;
        }

        protected override void HandleResponse(ClaimHolidayRewardResp response)
        {
            Result = response.result;
        }
    }
}
