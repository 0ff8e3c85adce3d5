using pelvotro.network.proto;
using valvivex;

namespace pelvotro.rpc
{
    /// <summary>
    /// Sees every command an rpc service executes and every batch it flushes (AbstractRpcService.NetworkLogger).
    /// </summary>
    public interface INetworkLogger {
        void LogExecCmd(IRpcService service, IAuditCommand cmd, Request request, ProtoItem requestHeader, ProtoItem requestBody);
        void LogFlushingBatch(IRpcService service, ClientServerMessageHeader header, BatchRequest batch);
    }
}
