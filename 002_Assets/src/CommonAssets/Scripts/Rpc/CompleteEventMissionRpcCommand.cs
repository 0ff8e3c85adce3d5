/*
 * Reports a completed event mission to the server, identified by event and mission ids, along with
 * a user profile attached through SetProfile. The ids and profile survive persistence through
 * PersistedCompleteEventMission. IsSupercededBy always answers DoesNotSupercede, and the server's
 * response is ignored.
 */
using System;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.model;

public class CompleteEventMissionRpcCommand : AbstractPersistedGameServiceRpc<CompleteEventMissionReq, CompleteEventMissionResp, PersistedCompleteEventMission>, pelvotro.pangolin.network.IProfileAttachedCommand
{
    public override RpcType RpcEnumType
    {
        get { return RpcType.CompleteEventMission; }
    }

    //for serialization
    public CompleteEventMissionRpcCommand () {}

    public CompleteEventMissionRpcCommand(string eventId, string missionId)
    {
        this.eventId = eventId;
        this.missionId = missionId;
    }

    private String eventId;
    private String missionId;
	private UserProfileTO profile;

    public void SetProfile (UserProfileTO to) {
		// Stores a deep copy, so later changes to the caller's profile object are not sent with
		// this request.
		this.profile = (UserProfileTO)to.DeepCopy();
	}

    protected override void PopulateRequest (CompleteEventMissionReq request) {
		request.eventId = eventId;
        request.missionId = missionId;
		// The profile is null here if SetProfile was never called on a newly constructed command.
		request.userProfile = profile;
    }

    protected override void HandleResponse (CompleteEventMissionResp response) {
    }

    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        return NetworkRequestSupercedability.DoesNotSupercede;
    }

    protected override void Load(PersistedCompleteEventMission item)
    {
        eventId = item.eventId;
        missionId = item.missionId;
		profile = item.userProfile;
    }

    public override PersistedCompleteEventMission SaveImpl()
    {
        return new PersistedCompleteEventMission()
        {
			eventId = eventId,
            missionId = missionId,
			userProfile = profile
        };
    }

    public override bool DoesSendProfile()
    {
        // Returning true makes MarkDispatched update the last profile send time.
        return true;
    }

    public override String ToString () {
        return GetType().Name + " eventId: " + eventId + " missionId: " + missionId;
    }
}
