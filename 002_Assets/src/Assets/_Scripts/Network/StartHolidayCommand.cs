/*
 * Sends the start-holiday RPC with the holiday's id and an updated user profile. It then exposes
 * the leaderboard group id and end time from the response, which later leaderboard and reward
 * commands need.
 */
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using System;

namespace pelvotro.pangolin.network
{
    public class StartHolidayCommand : AbstractGameServiceRpc<StartHolidayReq, StartHolidayResp>
    {
        private HolidayConfig holiday;
        private UserProfileTO newProfileData;

        public StartHolidayCommand(HolidayConfig holiday, UserProfileTO newProfileData)
        {
            this.newProfileData = newProfileData;
            this.holiday = holiday;
        }

        /// <summary>
        /// Both values are null until a response is stored. HandleResponse copies nothing, so they
        /// are read lazily.
        /// </summary>
        public string LeaderboardGroupId { get { return Response != null ? Response.leaderboardGroupId : null; } }

        public DateTime? LeaderboardEndTime { get { return Response != null ? Response.leaderboardGroupEndTime : (DateTime?)null; } }

        public override RpcType RpcEnumType
        {
            get { return RpcType.START_HOLIDAY; }
        }

        /// <summary>
        /// The holiday passed in must not be null, since its id is read here.
        /// </summary>
        protected override void PopulateRequest(StartHolidayReq request)
        {
            request.holidayId = holiday.id;
            request.userProfile = newProfileData;
        }

        protected override void HandleResponse(StartHolidayResp response)
        {
        }
    }
}
