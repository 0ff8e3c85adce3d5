using System;
using pelvotro.pangolin.commands;
using pelvotro.rpc;

/// <summary>
/// The first command after a login: tells the server who this device is and gets back the player's stored
/// profile (none for a new player), league room and any rewards the server granted meanwhile.
/// </summary>
public class SyncCommand : AbstractGameServiceRpc<SyncReq, SyncResp>
{
    private readonly string deviceCinta;
    private readonly string clientVersion;
    private readonly Action<SyncResp> onResponse;
    private readonly Action<RpcError> onError;

    public SyncCommand(string deviceCinta, string clientVersion, Action<SyncResp> onResponse, Action<RpcError> onError)
    {
        this.deviceCinta = deviceCinta;
        this.clientVersion = clientVersion;
        this.onResponse = onResponse;
        this.onError = onError;
    }

    public override RpcType RpcEnumType
    {
        get { return RpcType.Sync; }
    }

    protected override void PopulateRequest(SyncReq request)
    {
        request.deviceCinta = deviceCinta ?? string.Empty;
        request.language = DeviceSettings.Language ?? string.Empty;
        request.clientVersion = clientVersion;
    }

    protected override void HandleResponse(SyncResp response)
    {
        onResponse(response);
    }

    public override bool ReceivedError(RpcError error)
    {
        onError(error);
        return false;
    }
}
