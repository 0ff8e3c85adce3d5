/*
 * Resolves login conflicts to basic player info. Client ids from the conflicts go into one
 * request, and each returned profile is attached to every conflict with the same client id.
 */
using System;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using pelvotro.pangolin.Util;

internal class GetPlayerBasicInfoCommand : AbstractGameServiceRpc<GetPlayerBasicInfoReq, GetPlayerBasicInfoResp> {
    private PangolinLoginConflict[] conflicts;
    
    public GetPlayerBasicInfoCommand(PangolinLoginConflict[] conflicts) {
        this.conflicts = conflicts;
    }
    
    public override RpcType RpcEnumType {
        get { return RpcType.GET_PLAYER_BASIC_INFO; }
    }

    protected override void PopulateRequest(GetPlayerBasicInfoReq request) {
        // Conflicts with a null or empty clide are left out of the request, so they never receive
        // info.
        request.clides = Array.ConvertAll(Array.FindAll(conflicts, c => !string.IsNullOrEmpty(c.clide)), c => c.clide);
    }

    protected override void HandleResponse(GetPlayerBasicInfoResp response) {
        // Nested match: when several conflicts share a clide they all get the profile. When two
        // profiles share a serverClide, the later one wins.
        foreach (var basicInfo in response.profiles) {
            foreach (var conflict in conflicts) {
                if (basicInfo.serverClide == conflict.clide) {
                    conflict.playerBasicInfo = basicInfo;
                }
            }
        }
    }
}
