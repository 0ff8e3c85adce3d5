/*
 * Remote call identifiers, each pinned to an explicit number so that reordering or inserting
 * members leaves existing values unchanged.
 */
using UnityEngine;

namespace pelvotro.pangolin.commands
{
	public enum RpcType
	{
		/// <summary>
		/// NA is zero, the default value of an unset RpcType.
		/// </summary>
		NA = 0,
		Ping = 1,
		Sync = 2,
		UpdateProfileAudit = 3,
		UpdateLeagueRoom = 4,
		GetLeaguePlayerInfo = 5,
		ConsumeRewards = 6,
		GetLeaderboard = 7,
		StartPurchase = 8,
		ConsumePurchase = 9,
		CompleteRestoreAudit = 10,
		StartEventMission = 11,
		CompleteEventMission = 12,
		StartEvent = 13,
		CreateAlliance = 14,
		SearchAlliances = 15,
		GetAlliance = 16,
		GetAllianceMembers = 17,
		JoinAllianceRequest = 18,
		LeaveAlliance = 19,
		GetAllianceMembership = 20,
		/// <summary>
		/// No member takes 21; the numbering skips from 20 to 22.
		/// </summary>
		AcceptJoinAllianceRequest = 22,
		RejectJoinAllianceRequest = 23,
		CancelJoinAllianceRequest = 24,
		GetAllianceMembershipRequests = 25,
		GetAllianceRecommendations = 26,
		UpdateAllianceCustomData = 27,
		UpdateAllianceCountry = 28,
		UpdateAllianceDescription = 29,
		UpdateAllianceLang = 30,
		UpdateAllianceName = 31,
		UpdateAllianceTopic = 32,
		KickAllianceMember = 33,
		/// <summary>
		/// Later members use upper snake case names, but their values still follow on from 33.
		/// </summary>
		GET_PLAYER_INFO = 34,
		GET_PLAYER_BASIC_INFO = 35,
		START_HOLIDAY = 36,
		CLAIM_HOLIDAY_REWARD = 37,
		GET_FINAL_HOLIDAY_LEADERBOARD_POSITION = 38,
		GET_HOLIDAY_LEADERBOARD = 39
	}

}
