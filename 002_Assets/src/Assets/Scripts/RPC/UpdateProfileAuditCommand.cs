using pelvotro.pangolin.commands;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using valvivex;
using System;

public class UpdateProfileAuditCommand : AbstractPersistedGameServiceRpc<UpdateProfileAudit, ProtoItem, PersistedUpdateProfileAudit>, IProfileAttachedCommand
{
    private const string CINTA_KEY = "CINTA";

    private UserProfileTO Profile;

    public UpdateProfileAuditCommand() : base() { }

    public override RpcType RpcEnumType
    {
        get { return RpcType.UpdateProfileAudit; }
    }

    public void SetProfile(UserProfileTO to)
    {
        // A deep copy keeps later edits to the live profile out of what this command sends and
        // persists.
        Profile = to.DeepCopy() as UserProfileTO;  // CACHE thsi command uses the profile to is saved on load
                                                   // Profile assigned from App.Instance.Profile.Profile gets modified and changes here
    }

    protected override void PopulateRequest(UpdateProfileAudit request)
    {
        // This is empty if no CINTA value has been stored on the device.
        request.deviceCinta = EnvironmentPrefs.GetString(CINTA_KEY, string.Empty);
        request.userProfile = Profile;
    }

    protected override void HandleResponse(ProtoItem response)
    {
        // The event carries the copy that was sent, not the live profile.
        App.Instance.Profile.EventBus.Fire<UserProfileSent>(new UserProfileSent() { profileTo = Profile });
    }

    public override NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent)
    {
        if (subsequent.DoesSendProfile())
        {
            return NetworkRequestSupercedability.Supercedes;
        }

        return NetworkRequestSupercedability.DoesNotSupercede;
    }

    protected override void Load(PersistedUpdateProfileAudit item)
    {
        Profile = item.profile;
    }

    public override bool IsValid()
    {
        //Since this is just a profile update with fields set differently from how we usually set them
        //Check if it went to sleep with messed up data (Old version, this command existed but name wasn't saved)s
        return !String.IsNullOrEmpty(Profile.Name) && !String.IsNullOrEmpty(Profile.ServerClide);
    }

    public override PersistedUpdateProfileAudit SaveImpl()
    {
        return new PersistedUpdateProfileAudit() { profile = this.Profile };
    }

    public override bool ShouldWaitForDispatch()
    {
        // Sends are throttled. With the last send at t and an interval of 30, dispatch waits until
        // t + 30 seconds (UTC).
        var nextCommandAllowance = App.Instance.Network.LastProfileSendTime.AddSeconds( GameConfigHandler.Instance.Data.NetworkConfig.ProfileSendNominalInterval );
        var now = DateTime.UtcNow;
        return now < nextCommandAllowance;
    }

    public override bool DoesSendProfile()
    {
        return true;
    }
}
