/*
 * Looks up player info for a list of client ids, stores the returned array in Results, and fills
 * in a sanitised display name where config-based name sanitising changes the name.
 */
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;

internal class GetPlayerInfoCommand : AbstractGameServiceRpc<GetPlayerInfoReq, GetPlayerInfoResp> {
    private string[] clides;
    public LeagueRoomPlayerInfoTO[] Results;

    public GetPlayerInfoCommand(string[] clides)
    {
        this.clides = clides;
    }

    public override RpcType RpcEnumType {
        get { return RpcType.GET_PLAYER_INFO; }
    }
    
    protected override void PopulateRequest(GetPlayerInfoReq request)
    {
        request.Clides = clides;
    }

    protected override void HandleResponse(GetPlayerInfoResp response)
    {
        Results = response.PlayerInfos;
        // The sanitizer is built from the name settings in the current game config each time a
        // response arrives.
        var sanitize = new NameSanitizer(GameConfigHandler.Instance.Data.NameConfig);

        foreach (var player in Results)
        {
            // Names the server already sanitised are kept as they are.
            if (string.IsNullOrEmpty(player.SanitisedName))
            {
                var sanitised = sanitize.Sanitize(player.Name);
                // SanitisedName is set only when sanitising changes the name, so it stays empty
                // for names that pass unchanged.
                if (sanitised != player.Name)
                {
                    player.SanitisedName = sanitised;
                }
            }
        }
    }
}
