/*
 * Sends the client's CMS meta infos and the player's registration date as a GetCMSMetaInfo
 * request. When the reply arrives, each server meta info entry is logged on the "cms" channel and
 * the whole reply is stored in response.
 */
using pelvotro.cms;
using pelvotro.cms.model;

public class GetCMSMetaInfoCommand: AbstractCMSServiceRpc<GetCMSMetaInfoReq, GetCMSMetaInfoResp>
{
    private CMSMetaInfo[] clientCmsInfo;
    /// <summary>
    /// This is read only in PopulateRequest, so it has to be set before the request is built. If it
    /// is never set, the request carries 0.
    /// </summary>
    public long PlayerRegistrationDate;

    public GetCMSMetaInfoCommand(CMSMetaInfo[] clientCmsInfo)
    {
        this.clientCmsInfo = clientCmsInfo;
    }

    public GetCMSMetaInfoResp response { get; private set; }

    protected override void PopulateRequest(GetCMSMetaInfoReq req)
    {
        req.clientCmsMetaInfos = clientCmsInfo;
        req.playerRegistrationDate = PlayerRegistrationDate;
    }

    protected override void HandleResponse(GetCMSMetaInfoResp resp)
    {
        foreach (CMSMetaInfo info in resp.serverCmsMetaInfos)
        {
            Logger.DebugCh("cms", "CMS Meta Info Received:", info.type,"server version", info.version, "url", info.contentUrl, "patch", info.patchUrl, "checksum", info.checksum);
        }
        response = resp;
    }

    public override CMSType RpcEnumType
    {
        get
        {
            return CMSType.GetCMSMetaInfo;
        }
    }
}
