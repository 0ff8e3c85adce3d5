/*
 * Base for CMS service commands: a subclass names its call as a CMSType, and that value, cast to
 * int, becomes the rpc type code.
 */
using pelvotro.cms;

public abstract class AbstractCMSServiceRpc<ReqType, RespType> : pelvotro.rpc.AbstractRpcCommand<ReqType, RespType>
    where ReqType : valvivex.ProtoItem, new()
    where RespType : valvivex.ProtoItem
{
    public abstract CMSType RpcEnumType {
        get;
    }

    protected AbstractCMSServiceRpc()
    {
    }

    public override int RpcTypeCode {
        get { return (int) RpcEnumType; }
    }
}
