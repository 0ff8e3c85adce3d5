using pelvotro.pangolin.commands;
using pelvotro.pangolin.model;

/// <summary>Sends the player's profile for their league tier and hands the room the server answers with to the league room model.</summary>
public class UpdateLeagueRoomCommand : AbstractGameServiceRpc<UpdateLeagueRoomReq, UpdateLeagueRoomResp>
{
    private readonly LeagueRoomModel leagueRoom;
    private readonly string tierId;
    private readonly UserProfileTO profile;

    public UpdateLeagueRoomCommand(LeagueRoomModel leagueRoom, string tierId, UserProfileTO profile)
    {
        this.leagueRoom = leagueRoom;
        this.tierId = tierId;
        this.profile = profile;
    }

    public override RpcType RpcEnumType
    {
        get { return RpcType.UpdateLeagueRoom; }
    }

    protected override void PopulateRequest(UpdateLeagueRoomReq request)
    {
        request.tierId = tierId;
        request.profile = profile;
    }

    protected override void HandleResponse(UpdateLeagueRoomResp response)
    {
        leagueRoom.SetLeagueRoom(response.leagueRoom);
    }
}
