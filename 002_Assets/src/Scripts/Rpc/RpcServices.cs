/*
 * Hosts the network connection and the registered RPC services on one component. Create attaches
 * the component and runs Setup, which is allowed once, with the config and handler; services are
 * then registered, and Connect creates the network and, unless mocked, connects it. Each frame,
 * Update ticks every service while a network exists, and services send their batches through
 * CreateClientServerHeader and Send. Network callbacks and errors are forwarded to the handler,
 * and OnApplicationPause pauses or resumes everything when AutoPauseResume is on.
 */
using System;
using System.Collections.Generic;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.pangolin.model;
using UnityEngine;

namespace pelvotro.rpc
{
    /// <summary>
    /// The application side supplies the app version, gets the last word on each outgoing header,
    /// can reject a server header by returning false, and receives errors that no command handled.
    /// </summary>
    public interface IRpcServicesHandler {
        string AppVersion { get; }
        void OnNetworkConnected();
        void OnNetworkDisconnected();
        void OnNetworkError(NetworkErrorType errorType);
        void PopulateClientServerHeader(ClientServerMessageHeader header);
        bool ReceiveServerClientHeader(ServerClientMessageHeader header);
        void ReceivedUnhandledError(RpcError error);
    }

    public interface IRpcService {
        RpcServices Parent { get; set; }
        string ServiceName { get; }

        void OnResume();
        void OnPause();
        void Update();
        void PopulateBatchRequest(BatchRequest batch);
        void ReceivedBatchRespError(RpcError error);
        void Queue(IAuditCommand cmd);
        void Execute(IRpcCommand cmd);
        Coroutine ExecuteCoroutine(IRpcCommand cmd);
    }

    public class RpcServices : MonoBehaviour, NetworkListener {
        public const string LOG_CH = "comms";
        private List<IRpcService> services = new();

        /// <summary>
        /// Shared by every RpcServices instance and incremented for each header built; it forms the
        /// first part of tokenid.
        /// </summary>
        private static int globalSeqId;

        public AuthTicket Authentication;

        public RpcServicesConfig Config { get; private set; }
        public IRpcServicesHandler Handler { get; private set; }

        /// <summary>
        /// Returns a new instance or the RpcServices on the desired game object.  If gameObject is not passed,
        /// a new object thrown onto the scene.  This object persists when moving to another scene.
        /// </summary>
        /// <returns>A new instance of RpcServices.</returns>
        /// <param name = "config">Config.</param>
        /// <param name = "handler">Handler.</param>
        /// <param name = "gameObject">Game object attach RpcServices to.</param>
        public static RpcServices Create(RpcServicesConfig config, IRpcServicesHandler handler, GameObject gameObject = null) {
            // Unity's bool check also treats a destroyed GameObject as missing, so a new
            // persistent one is created in that case.
            if (!gameObject) {
                gameObject = new GameObject("RpcService");
                DontDestroyOnLoad(gameObject);
            }

            RpcServices instance = gameObject.AddComponent<RpcServices>();
            instance.Setup(config, handler);
            return instance;
        }

        public virtual void Setup(RpcServicesConfig config, IRpcServicesHandler handler) {
            // Setup may run only once per component, and both arguments are required.
            if (Config != null)
                throw new Exception("RpcServices was already Setup.");

            if (config == null)
                throw new ArgumentNullException("config");
            else if (handler == null)
                throw new ArgumentNullException("handler");

            Config = config;
            Handler = handler;
        }

        /// <summary>
        /// The duplicate check compares exact runtime types, so a subclass of a registered service
        /// can be registered separately. The parent link is set after the service is added.
        /// </summary>
        public void Register(IRpcService service) {
            if (Config == null) {
                throw new Exception("RpcServices must be setup first before Registering a service.");
            } else if (service == null) {
                throw new ArgumentNullException("service");
            } else if (GetService(service.GetType()) != null) {
                throw new Exception("Service already registered. " + service.GetType().FullName);
            }

            services.Add(service);
            service.Parent = this;
        }

        public IRpcService GetService(Type type) {
            return services.Find(s => s.GetType() == type);
        }

        /// <summary>
        /// Matches the exact type only, so asking for a base type does not find a registered
        /// subclass.
        /// </summary>
        public T GetService<T>() 
            where T : class, IRpcService
        {
            Type type = typeof(T);
            return services.Find(s => s.GetType() == type) as T;
        }

        public INetwork network { get; private set; }

        public bool HasNetwork { get { return network != null; } }

        public bool HasConnection {
            get { return network != null && network.ConnectionInfo.State != NetworkState.NONE; }
        }

        public bool Connected { get { return network != null && network.ConnectionInfo.State == NetworkState.CONNECTED; } }

        public bool Sending { get { return network != null && network.NumberOfRequestsInQueue > 0; } }

        /// <summary>
        /// The network is created once and reused on later calls. In mocked mode it is created but
        /// never connected, which still lets Update tick the services.
        /// </summary>
        public void Connect() {
            if (network == null) {
                network = SANetwork.Create(Config.NetConfig);
                network.NetworkListener = this;
                network.OnFatalError = HandleNetworkError;
            }

            if (!Config.Mocked) {
                Logger.InfoCh(LOG_CH, "Network connect " + Config.NetConfig.host + " : " + Config.NetConfig.port + ", useSsl: " + Config.NetConfig.useSsl);
                network.Connect();
            }
        }

        /// <summary>
        /// Any negative argument selects Config.DefaultSecondsGivenToPause. Services flush first so
        /// their last batches are in the network queue before the blocking flush and the pause.
        /// </summary>
        public void Pause(float secondsGivenToFlush = -1f) {
            if (network != null) {
                services.ForEach(s => s.OnPause());

                network.FlushCallsBlocking(secondsGivenToFlush < 0f ? Config.DefaultSecondsGivenToPause : secondsGivenToFlush);
                network.Pause();
            }
        }

        /// <summary>
        /// The network resumes before the services are told, the reverse of the order in Pause.
        /// </summary>
        public void Resume() {
            if (network != null) {
                network.Resume();
                services.ForEach(s => s.OnResume());
            }
        }

        /// <summary>
        /// Failures are logged as warnings instead of thrown, and the network object is kept, so
        /// HasNetwork stays true.
        /// </summary>
        public void Disconnect(float secondsGivenToFlush) {
            if (network != null) {
                try {
                    network.FlushCallsBlocking(secondsGivenToFlush);
                    network.Disconnect();
                    Logger.InfoCh(LOG_CH, GetHashCode(), "Network stopped");
                } catch (Exception e) {
                    Logger.WarnCh(LOG_CH, GetHashCode(), "Network not cleanly stopped", e);
                }
            }
        }

        public void OnNetworkConnected() {
            Handler.OnNetworkConnected();
        }

        public void OnNetworkDisconnected() {
            Handler.OnNetworkDisconnected();
            Logger.InfoCh(LOG_CH, "Network disconnected.");
        }

        private void HandleNetworkError(NetworkErrorType errorType) {
            Handler.OnNetworkError(errorType);
        }

        void Update() {
            if (HasNetwork) {
                services.ForEach(s => s.Update());
            }
        }

        void OnApplicationPause(bool pauseStatus) {
            if (Config.AutoPauseResume) {
                if (pauseStatus) {
                    Pause();
                } else {
                    Resume();
                }
            }
        }

        void OnDestroy() {
            if (network != null) {
                network.Dispose();
                network = null;
            }
        }

        /// <summary>
        /// A new header is built for each batch. The handler runs last here, so it can overwrite
        /// any field set above; the calling service then sets the service field in FlushInternal.
        /// </summary>
        public ClientServerMessageHeader CreateClientServerHeader() {
            ClientServerMessageHeader header = new ClientServerMessageHeader();
            header.version = Handler.AppVersion;
            header.supportsCompression = true;
            header.platform = Platform.UNITY;
            DateTime currTime = DateTime.Now;
            globalSeqId++;
            // Minute, second and millisecond are joined without separators, so sequence 7 at
            // minute 34, second 5, millisecond 89 gives "7-34589".
            header.tokenid = globalSeqId + "-" + currTime.Minute + currTime.Second + currTime.Millisecond;

            if (Authentication != null) {
                header.authentication = Authentication.Ticket;
                header.clide = Authentication.Clide;
            }

            Handler.PopulateClientServerHeader(header);

            return header;
        }        

        public INetworkCall Send(
            ClientServerMessageHeader header, 
            byte[] bytes, 
            Action<NetworkResponse> callback,
            int timeoutMs = 0
        ) {
            // Returns null when Connect has not created a network, leaving the command without a
            // call status. The timeout reaches the network layer inside ResponseListener.
            if (network != null)
                return network.Send(header, bytes, new ResponseListener(callback, timeoutMs));

            return null;
        }

        // This class wraps the given callback together with the
        // request timeout for the network layer.
        class ResponseListener : INetworkResponseListener {
            readonly Action<NetworkResponse> onResponse;

            public int TimeoutMilliseconds { get; private set; }

            public ResponseListener(Action<NetworkResponse> onResponse, int timeoutMs) {
                this.onResponse = onResponse;
                this.TimeoutMilliseconds = timeoutMs;
            }

            public void OnNetworkResponse(NetworkResponse response) {
                // With a null callback the response is ignored.
                if (onResponse != null)
                    onResponse(response);
            }
        }
    } // End Class
    

    public class RpcServicesConfig {
        /// <summary>
        /// When set, Connect does not connect, and commands are marked received with HandleMocked
        /// run instead of being sent.
        /// </summary>
        public bool Mocked = false;

        public bool AutoPauseResume = true;

        public float DefaultSecondsGivenToPause = 5f;

        public NetworkConfiguration NetConfig = new NetworkConfiguration();
    }
}
