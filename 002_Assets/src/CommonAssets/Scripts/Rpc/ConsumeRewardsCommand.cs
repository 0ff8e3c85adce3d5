/*
 * Claims server rewards. The rewards are applied to the local profile, and the updated profile and
 * reward ids are sent. On success it fires ServerRewardClaimCompleteEvent with the rewards the
 * server did not report as failed. A profile snapshot taken at creation is kept, so an RPC error
 * restores the player to it before firing the same event with null rewards. Rewards and backup
 * survive persistence.
 */
using System;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.events;
using pelvotro.rpc;

public class ConsumeRewardsCommand : AbstractPersistedGameServiceRpc<ConsumeRewardsReq, ConsumeRewardsResp,
    PersistedConsumeRewards> {

    public override RpcType RpcEnumType
    {
        get { return RpcType.ConsumeRewards; }
    }

    private Reward[] rewards;
    private bool userInitiated;
    private UserProfileTO backupProfile;

    //for serialization
    public ConsumeRewardsCommand() {}

    private ConsumeRewardsCommand(Reward[] rewards, UserProfileTO backupProfile) {
        this.rewards = rewards;
        this.backupProfile = backupProfile;
    }

    /// <summary>
    /// Create is the only path that sets userInitiated. It is not persisted, so a command restored
    /// through Load reports false.
    /// </summary>
    public static ConsumeRewardsCommand Create (Reward[] rewards, bool userInitiated) {
        var backupProfile = App.Instance.Profile.PopulateToTO();
        // Clone the backup to ensure it doesn't change after each succeeding request
        backupProfile = valvivex.ProtoItem.FromBytes<UserProfileTO>(backupProfile.ToBytes() , null);

        return new ConsumeRewardsCommand(rewards, backupProfile) { userInitiated = userInitiated };
    }

    protected override void PopulateRequest (ConsumeRewardsReq request) {
        var profile = App.Instance.Profile;
		// Rewards are applied locally before the profile is converted, so the profile sent already
		// includes them.
		profile.ApplyServerRewards (rewards);

        request.userProfile = profile.PopulateToTO();
        request.rewardIds = Array.ConvertAll (rewards, r => r.Id);
    }

    protected override void HandleResponse (ConsumeRewardsResp response) {
        // A reward counts as finished unless the results hold an entry with its id and Failed
        // status. For example, rewards A and B with results [B: Failed] yield only A.
        var finishedRewards = ArrayUtils.FindAll(rewards, r => !DidRewardFail(r, response.results));
        App.Instance.Profile.EventBus.Fire<ServerRewardClaimCompleteEvent>(new ServerRewardClaimCompleteEvent() { Rewards = finishedRewards, UserInitiated = userInitiated });
    }

    static bool DidRewardFail(Reward reward, ConsumeRewardResult[] consumeRewardResults) {
        return ArrayUtils.Exists(consumeRewardResults, rr => rr.rewardId == reward.Id && rr.result == ConsumeRewardResultStatus.Failed);
    }
        

    public override bool ReceivedError(RpcError error) {
        bool result = base.ReceivedError(error);

        // A command without a backup skips the restore but still fires the completion event.
        if (backupProfile != null) {
            Logger.WarnCh ("reward", "Restoring player from backup", backupProfile);
            App.Instance.Profile.PopulateFromTO(backupProfile);
        }

        App.Instance.Profile.EventBus.Fire<ServerRewardClaimCompleteEvent>(new ServerRewardClaimCompleteEvent() {
            Rewards = null,
            UserInitiated = userInitiated
        });
        return result;
    }

    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent) {
        return NetworkRequestSupercedability.CannotGoFurtherBack;
    }

    protected override void Load(PersistedConsumeRewards item) {
        rewards = item.rewards;
        backupProfile = item.backupProfile;
    }

    public override PersistedConsumeRewards SaveImpl() {
        return new PersistedConsumeRewards() {
            rewards = rewards,
            backupProfile = backupProfile,
        };
    }

    public override bool DoesSendProfile() {
        return true;
    }
}
