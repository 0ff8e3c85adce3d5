/*
 * Requests the content of the one CMS type given at construction; the answer is logged by its
 * payload length (zero when there is no payload) and checksum, then kept in response.
 */
using pelvotro.cms;

public class GetCMSCommand : AbstractCMSServiceRpc<GetCMSReq, GetCMSResp>
{
    private string cmsType;

    public GetCMSCommand(string cmsType)
    {
        this.cmsType = cmsType;
    }

    /// <summary>
    /// Null until HandleResponse has run.
    /// </summary>
    public GetCMSResp response { get; private set; }

    protected override void PopulateRequest(GetCMSReq req)
    {
        req.cmsType = cmsType;
    }

    protected override void HandleResponse(GetCMSResp resp)
    {
        Logger.DebugCh("cms", "CMS content received:", cmsType, "bytes", resp.payload == null ? 0 : resp.payload.Length, "checksum", resp.checksum);
        response = resp;
    }

    public override CMSType RpcEnumType
    {
        get
        {
            return CMSType.GetCMS;
        }
    }
}
