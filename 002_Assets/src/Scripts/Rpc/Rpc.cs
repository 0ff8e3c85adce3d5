/*
 * Sends RPC and audit commands to a server in batched protobuf requests and routes each reply back
 * to the command that asked for it. A command enters an AbstractRpcService through Queue (audits,
 * no reply handled) or Execute (IRpcCommand), becomes a Request with header and body, and waits in
 * requestsQueue. Executing an IRpcCommand flushes the whole queue at once, while audit-only
 * requests go out on the Update timer, when FlushAuditsAtCount is exceeded, or on OnPause.
 * OnResponse unpacks the BatchResponse and matches each Response to its command by request id. In
 * mocked configurations nothing is queued and HandleMocked runs instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.network;
using pelvotro.network.proto;
using UnityEngine;
using valvivex;


namespace pelvotro.rpc
{
    /// <summary>
    /// A command that expects a reply: the service delivers its response bytes or error, and
    /// HasReceived lets a coroutine wait for completion.
    /// </summary>
    public interface IRpcCommand : IAuditCommand {
        bool HasReceived { get; }
        void ReceivedResponseBody(byte[] bytes);
        bool ReceivedError(RpcError error);
        IEnumerator CoroutineExecution(Action<IRpcCommand> executeMethod);
    }

    /// <summary>
    /// A command sent without a reply handler: the service sets Service, reads RpcTypeCode and
    /// GetRequestBody to build the request, and calls HandleMocked in mocked mode.
    /// </summary>
    public interface IAuditCommand : INetworkCommand {
        IRpcService Service { get; set; }
        int RpcTypeCode { get; }
        ProtoItem GetRequestBody();
        void HandleMocked();
    }

    /// <summary>
    /// CallStatus is assigned by the service once the request is sent or mocked. Only a
    /// CustomTimeoutSeconds above zero affects the timeout of queued audits.
    /// </summary>
    public interface INetworkCommand {
        INetworkCall CallStatus { get; set; }

        float CustomTimeoutSeconds { get; }
    }
}

namespace pelvotro.rpc
{
    public abstract class AbstractAuditCommand<ReqType> : IAuditCommand where ReqType : ProtoItem, new() {
        public IRpcService Service { get; set; }
        public INetworkCall CallStatus { get; set; }

        public abstract int RpcTypeCode { get; }

        public virtual float CustomTimeoutSeconds { get { return 0f; } }

        /// <summary>
        /// Creates a fresh ReqType on each call and lets the subclass fill it, so each execution
        /// serializes the command's state at that moment.
        /// </summary>
        public virtual ProtoItem GetRequestBody() {
            ReqType request = new();
            PopulateRequest(request);
            return request;
        }

        protected abstract void PopulateRequest(ReqType request);

        public virtual void HandleMocked() {
        }
    }

    public abstract class AbstractRpcCommand<ReqType, RespType> : AbstractAuditCommand<ReqType>, IRpcCommand where ReqType : ProtoItem, new() where RespType : ProtoItem {
        protected RespType Response { get; private set; }

        /// <summary>
        /// True only once the service has set a CallStatus that reports DATA_RECEIVED. A
        /// MockedNetworkCall reports it immediately.
        /// </summary>
        public bool HasReceived {
            get { return CallStatus != null && CallStatus.Status == NetworkCallStatus.DATA_RECEIVED; }
        }

        /// <summary>
        /// In mocked mode, a command that expects a reply throws from ExecCmd unless a subclass
        /// overrides this.
        /// </summary>
        public override void HandleMocked() {
            throw new NotImplementedException(GetType().FullName + ".HandleMocked()");
        }

        /// <summary>
        /// Returning false stops ProcessBatchResp from handling the rest of the batch. This default
        /// passes the error to the services handler and returns false, or throws when the command
        /// has no parent service.
        /// </summary>
        public virtual bool ReceivedError(RpcError error) {
            if (Service != null && Service.Parent != null) {
                Service.Parent.Handler.ReceivedUnhandledError(error);
            } else {
                throw new Exception("RPC ERROR: " + error.code + ": " + error.message);
            }

            return false;
        }

        /// <summary>
        /// Null bytes leave Response at its earlier value, which is null for a fresh command, but
        /// HandleResponse is still called.
        /// </summary>
        public void ReceivedResponseBody(byte[] bytes) {
            if (bytes != null)
                Response = ProtoInput.FromBytes<RespType>(bytes);

            HandleResponse(Response);
        }

        protected abstract void HandleResponse(RespType response);

        /// <summary>
        /// Runs inside the coroutine started by ExecuteCoroutine: executeMethod sends the command,
        /// then the loop yields one frame at a time until HasReceived.
        /// </summary>
        public virtual IEnumerator CoroutineExecution(Action<IRpcCommand> executeMethod) {
            executeMethod(this);
            while (!HasReceived) {
                yield return null;
            }
        }
    }

    public class AuthTicket {
        public string Ticket;
        public string Clide;
        public string Cinta;
        public long ExpiryTime;

        /// <summary>
        /// A ticket counts as authorised whenever Ticket is non-empty; ExpiryTime is not checked
        /// here.
        /// </summary>
        public bool Authorised { get { return !string.IsNullOrEmpty(Ticket); } }
        public override string ToString() {
            return string.Format("status: Authorised: {0}, Clide: {1}, Cinta: {2}", Authorised, Clide, Cinta);
        }
    } // End class AuthTicket

    public class MockedNetworkCall : INetworkCall {

        /// <summary>
        /// Because the call starts in DATA_RECEIVED, HasReceived is true at once and
        /// CoroutineExecution ends without yielding.
        /// </summary>
        public MockedNetworkCall() {
            Status = NetworkCallStatus.DATA_RECEIVED;
        }
        public NetworkCallStatus Status { get; set; }
        public void Cancel() {
            Status = NetworkCallStatus.CANCELLED;
        }
    }
}


namespace pelvotro.rpc
{
    /// <summary>
    /// Holds the per-service batching state. Commands run one at a time from cmdQueue, built
    /// requests wait in requestsQueue, and reqIdToCommand holds commands awaiting replies until
    /// their response arrives.
    /// </summary>
    public abstract class AbstractRpcService<BatchReqHeader, BatchRespHeader, ReqHeader, RespHeader>
        : IRpcService
        where BatchReqHeader : ProtoItem, new()
        where BatchRespHeader : ProtoItem
        where ReqHeader : ProtoItem
        where RespHeader : ProtoItem
    {
        public RpcServices Parent { get; set; }

        public virtual void OnResume() {
        }

        public virtual void OnPause() {
            // Pausing flushes pending audits so that RpcServices.Pause can push them out before
            // the network stops.
            Flush();
        }

        public float FlushAuditDelaySeconds = 5f;

        /// <summary>
        /// A flush happens once more than this many requests are pending, so with 10 the eleventh
        /// request triggers it.
        /// </summary>
        public float FlushAuditsAtCount = 10f;

        private readonly List<IAuditCommand> cmdQueue = new();
        private readonly List<Request> requestsQueue = new();
        private readonly Dictionary<int, IRpcCommand> reqIdToCommand = new();
        /// <summary>
        /// One counter supplies both batch ids and request ids for this service. For example, two
        /// audits get ids 1 and 2, and the batch carrying them gets 3.
        /// </summary>
        private int rpcSequenceId;
        private bool processingCmd;
        private float timeToAutoFlush;
        /// <summary>
        /// Holds the smallest positive CustomTimeoutSeconds among audits queued since the last
        /// Flush, or 0 when there are none.
        /// </summary>
        private float auditsCustomTimeoutSecs;

        public abstract string ServiceName { get; } 

        /// <summary>
        /// The timer starts at FlushAuditDelaySeconds once requests are pending and counts down by
        /// frame time. With the default of 5, a lone audit is sent about five seconds later.
        /// FlushInternal resets the timer to 0, so the next pending request restarts the full
        /// delay.
        /// </summary>
        public virtual void Update() {
            if (requestsQueue.Count > 0) {
                if (timeToAutoFlush <= 0)
                    timeToAutoFlush = FlushAuditDelaySeconds;

                timeToAutoFlush -= Time.deltaTime;
                if (timeToAutoFlush <= 0) {
                    Flush();
                }
            }
        }

        protected virtual void PopulateClientServerHeader(ClientServerMessageHeader header) {
            header.service = ServiceName;
        }

        protected virtual bool ReceiveServerClientHeader(ServerClientMessageHeader header) {
            return Parent.Handler.ReceiveServerClientHeader(header);
        }

        protected abstract void PopulateBatchRequestHeader(BatchReqHeader header);

        protected abstract bool ReceivedBatchResponseHeader(BatchRespHeader header);

        protected abstract bool ReceivedResponseHeader(RespHeader header);

        [Obsolete("Use PopulatePreRequestHeader(ReqHeader header, IAuditCommand cmd) instead")]
        protected virtual void PopulatePreRequestHeader(ReqHeader header) { }
        
        [Obsolete("Use PopulatePostRequestHeader(ReqHeader header, IAuditCommand cmd) instead")]
        protected virtual void PopulatePostRequestHeader(ReqHeader header) { }

        /// <summary>
        /// The two-argument overloads forward to the obsolete one-argument ones by default, so a
        /// subclass overriding either form still gets called.
        /// </summary>
        protected virtual void PopulatePreRequestHeader(ReqHeader header, IAuditCommand cmd) {
            PopulatePreRequestHeader(header);
        }

        protected virtual void PopulatePostRequestHeader(ReqHeader header, IAuditCommand cmd) {
            PopulatePostRequestHeader(header);
        }


        /// <summary>
        /// Called from FlushInternal for each outgoing batch. clientVersion is set only when a
        /// handler exists, and the batch header is serialized to bytes here.
        /// </summary>
        public virtual void PopulateBatchRequest(BatchRequest batch) {
            batch.id = ++rpcSequenceId;
            batch.timestamp = ServerTime.NowMs;
            if (Parent.Handler != null)
                batch.clientVersion = Parent.Handler.AppVersion;

            var batchHeader = new BatchReqHeader();
            PopulateBatchRequestHeader(batchHeader);
            batch.batchHeader = batchHeader.ToBytes();
        }

        public virtual void ReceivedBatchRespError(RpcError error) {
            Parent.Handler.ReceivedUnhandledError(error);
        }

        /// <summary>
        /// Handles all rpc command calls.  Commands are processed in order.  This will flush auditing requests if FlushAuditsAtCount
        /// is exceeded.
        /// </summary>
        /// <param name="cmd"></param>
        public virtual void Queue(IAuditCommand cmd) {
            // For audits with 3 and 2 second timeouts this keeps 2, the shortest positive value,
            // for the next Flush.
            var customTimeoutSecs = cmd.CustomTimeoutSeconds;
            if (customTimeoutSecs > 0f) {
                if (auditsCustomTimeoutSecs > 0f) {
                    auditsCustomTimeoutSecs = Mathf.Min(auditsCustomTimeoutSecs, customTimeoutSecs);
                } else {
                    auditsCustomTimeoutSecs = customTimeoutSecs;
                }
            }

            ProcessCmd(cmd);
        }

        public virtual void Execute(IRpcCommand cmd) {
            if (cmd == null)
                throw new ArgumentNullException("cmd");

            // Only a command with no CallStatus or a cancelled one may run, so a finished command
            // cannot be executed again unless it has been cancelled.
            if (cmd.CallStatus != null && cmd.CallStatus.Status != NetworkCallStatus.CANCELLED)
                throw new Exception("Command already in call queue.");

            ProcessCmd(cmd);
        }

        public virtual Coroutine ExecuteCoroutine(IRpcCommand cmd) {
            cmd.Service = this;
            // The coroutine runs on the parent MonoBehaviour, so it stops if that component's
            // GameObject is destroyed.
            return Parent.StartCoroutine(cmd.CoroutineExecution(Execute));
        }

        private void ProcessCmd(IAuditCommand command) {
            cmdQueue.Add(command);
            // Guards against re-entry: a command queued while another is executing, for example
            // from HandleMocked, is only appended. The outer loop runs it afterwards, in order.
            if (processingCmd)
                return;

            processingCmd = true;
            try {
                while (cmdQueue.Count > 0) {
                    try {
                        ExecCmd(cmdQueue[0]);
                    } finally {
                        // Removing in finally drops a command that throws, so it is not retried.
                        // The exception still ends the loop, and later commands wait in cmdQueue
                        // until the next ProcessCmd call.
                        cmdQueue.RemoveAt(0);
                    }

                    if (requestsQueue.Count > FlushAuditsAtCount) {
                        Flush();
                    }
                }
            } finally {
                // Resetting here keeps a thrown exception from blocking every later command.
                processingCmd = false;
            }
        }


        private void ExecCmd(IAuditCommand cmd) {
            if (cmd == null)
                return;
            
            cmd.Service = this;

            var reqHeader = Activator.CreateInstance<ReqHeader>();
            // The pre header is filled before GetRequestBody and the post header after it, so
            // post-population can see state that building the body left on the command. The header
            // is serialized only after both have run.
            PopulatePreRequestHeader(reqHeader, cmd);

            var rpcRequest = new Request();
            rpcRequest.id = ++rpcSequenceId;
            rpcRequest.rpcType = cmd.RpcTypeCode;

            ProtoItem reqBody = cmd.GetRequestBody();
            if (Application.isEditor) {
                Logger.DebugCh("comms", "Executed", rpcRequest.id, cmd.GetType(), JsonFx.Json.JsonWriter.Serialize(reqBody));
            }

            PopulatePostRequestHeader(reqHeader, cmd);
            if (Application.isEditor) {
                Logger.DebugCh("comms", "PostHeader", rpcRequest.id, cmd.GetType(), JsonFx.Json.JsonWriter.Serialize(reqHeader));
            }

            // A null body means nothing is queued or sent, and CallStatus stays unset.
            if (reqBody != null) {
                rpcRequest.header = reqHeader.ToBytes();
                rpcRequest.body = reqBody.ToBytes();
                if (NetworkLogger != null) {
                    NetworkLogger.LogExecCmd(
                        this, cmd, rpcRequest,
                        reqHeader, reqBody
                    );
                }
                if (!Parent.Config.Mocked) {
                    requestsQueue.Add(rpcRequest);
                }

                // In mocked mode nothing was queued; the command is marked received and
                // HandleMocked runs instead.
                if (Parent.Config.Mocked) {
                    cmd.CallStatus = new MockedNetworkCall();
                    cmd.HandleMocked();
                } else {
                    // Audit commands are not registered and stay queued. A command expecting a
                    // reply is mapped by request id and flushes the entire queue, carrying any
                    // pending audits in the same batch under its own timeout.
                    var execCmd = cmd as IRpcCommand;
                    if (execCmd != null) {
                        reqIdToCommand[rpcRequest.id] = execCmd;
                        execCmd.CallStatus = FlushInternal(execCmd.CustomTimeoutSeconds);
                    }
                }
            }
        }

        public void Flush() {
            // The combined audit timeout applies to this flush only and is then cleared.
            FlushInternal(auditsCustomTimeoutSecs);
            auditsCustomTimeoutSecs = 0f;
        }

        /// <summary>
        /// Returns null when nothing is pending, or when Parent.Send has no network. The queue is
        /// copied and cleared before sending, so each request goes into only one batch. The timeout
        /// is converted to milliseconds, so 2.5 seconds becomes 2500.
        /// </summary>
        private INetworkCall FlushInternal(float customTimeoutSeconds) {
            if (requestsQueue.Count > 0) {
                timeToAutoFlush = 0;
                var batch = new BatchRequest();
                batch.authenticationTicket = Parent.Authentication == null ? null : Parent.Authentication.Ticket;
                PopulateBatchRequest(batch);
                batch.requests = requestsQueue.ToArray();
                requestsQueue.Clear();

                ClientServerMessageHeader header = Parent.CreateClientServerHeader();
                PopulateClientServerHeader(header);

                var batchBytes = batch.ToBytes();
                if (NetworkLogger != null) {
                    NetworkLogger.LogFlushingBatch(this, header, batch);
                }
                return Parent.Send(header, batchBytes, OnResponse, (int)(customTimeoutSeconds * 1000));
            }

            return null;
        }

        private void OnResponse(NetworkResponse networkResp) {
            // A rejected server header or a missing payload drops the whole reply. A batch-level
            // error skips every response, so commands already in reqIdToCommand stay there.
            if (ReceiveServerClientHeader(networkResp.header) && networkResp.payload != null) {
                BatchResponse batchResp = ProtoInput.FromBytes<BatchResponse>(networkResp.payload);
                if (batchResp.error != null) {
                    ReceivedBatchRespError(batchResp.error);
                    return;
                }
                ProcessBatchResp(batchResp);
            }
        }

        private void ProcessBatchResp(BatchResponse batchResp) {
            if (batchResp.batchHeader != null) {
                BatchRespHeader reqHeader = ProtoInput.FromBytes<BatchRespHeader>(batchResp.batchHeader);
                // A rejected batch header discards every response in the batch.
                if (!ReceivedBatchResponseHeader(reqHeader)) {
                    return;
                }
            }

            var resps = batchResp.responses;
            for (int i = 0, length = resps.Length; i < length; i++) {
                var resp = resps[i];
                if (resp == null)
                    continue;
                // Null entries are skipped, and a false from ProcessResponse stops the remaining
                // responses.
                if (!ProcessResponse(resp))
                    break;
            }
        }

        private bool ProcessResponse(Response resp) {
            IRpcCommand cmd;
            // The mapping is removed before processing, so a second response with the same id
            // finds no command.
            if (reqIdToCommand.TryGetValue(resp.id, out cmd))
                reqIdToCommand.Remove(resp.id);

            RespHeader respHeader = null;
            if (resp.header != null) {
                respHeader = ProtoInput.FromBytes<RespHeader>(resp.header);
            }

            // With a command, its ReceivedError decides whether to go on, and the body is still
            // delivered after an error that returned true. Without a matching command, errors go
            // straight to the handler; otherwise only the header is checked.
            if (cmd != null) {
                if (resp.error != null && !cmd.ReceivedError(resp.error))
                    return false;
                if (respHeader != null && !ReceivedResponseHeader(respHeader))
                    return false;

                cmd.ReceivedResponseBody(resp.body);
            } else if (resp.error != null) {
                Parent.Handler.ReceivedUnhandledError(resp.error);
            } else if (respHeader != null && !ReceivedResponseHeader(respHeader)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The field is static per closed generic type, and null switches off the LogExecCmd and
        /// LogFlushingBatch calls.
        /// </summary>
        public static INetworkLogger NetworkLogger;
    }
}
