/*
 * Base for game service RPC commands. Each subclass names its RpcType, and the RPC type code sent
 * is that enum's integer value.
 */
using pelvotro.pangolin.commands;

public abstract class AbstractGameServiceRpc<ReqType, RespType> : pelvotro.rpc.AbstractRpcCommand<ReqType, RespType>
    where ReqType : valvivex.ProtoItem, new()
    where RespType : valvivex.ProtoItem
{
    public abstract RpcType RpcEnumType {
        get;
    }

    protected AbstractGameServiceRpc()
    {
    }

    public override int RpcTypeCode {
        get { return (int) RpcEnumType; }
    }

}
