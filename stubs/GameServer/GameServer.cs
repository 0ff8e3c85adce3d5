// Stand-in for the game's server (its gateway, user service, game service and CMS service), for runs and tests on this
// machine: it listens on 127.0.0.1 and speaks the client's own frames (see SANetwork: length-prefixed header and payload,
// keep-alives, gzip) and Valvivex bodies. The user service logs a device in (a new identity for a device without a
// cinta) and recovers an account by its clide; the game service syncs the profile the player last uploaded and
// answers every other command plainly and successfully, from what was sent, and refuses a banned account's sync; the
// CMS serves the configs put there (Cms.cs). Purchases are never accepted. Profiles are kept as the bytes the client
// sent. Not the real server: no persistence, no game rules, no security.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.pangolin.commands;
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using valvivex;

namespace Pangolin.Server
{
    public class GameServer : IDisposable
    {
        /// <summary>The variable the client reads (host:port); the server takes its port from it too.</summary>
        public const string ServerVariable = "PANGOLIN_GAME_SERVER";

        public class Account
        {
            public string clide, cinta, username, ticket;
            public byte[] profile;
        }

        /// <summary>Game-service handlers by rpc type: the answer's body (null for none); an exception answers an RpcError.</summary>
        public readonly Dictionary<int, Func<Request, Account, byte[]>> Handlers = new Dictionary<int, Func<Request, Account, byte[]>>();
        /// <summary>The CMS service's handlers by rpc type (CMSType), as Handlers.</summary>
        public readonly Dictionary<int, Func<Request, Account, byte[]>> CmsHandlers = new Dictionary<int, Func<Request, Account, byte[]>>();
        /// <summary>The configs the CMS service serves (Cms.cs).</summary>
        public readonly Cms Cms;
        /// <summary>The leaderboards, holidays and live events (Leaderboards.cs).</summary>
        public readonly Leaderboards Leaderboards;
        /// <summary>Every request taken, as "service rpcType" ("userservice AllInOneLogin", "gameservice Sync").</summary>
        public readonly List<string> Received = new List<string>();
        /// <summary>Replies carry the gateway's maintenance status and no payload.</summary>
        public volatile bool Maintenance;
        /// <summary>Requests are read and never answered.</summary>
        public volatile bool Silent;
        /// <summary>The clides of banned accounts: their sync is refused as FORBIDDEN.</summary>
        public readonly HashSet<string> Banned = new HashSet<string>();

        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly HeaderExternalizer externalizer = new HeaderExternalizer();
        volatile bool stopped;

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public IEnumerable<Account> Accounts { get { lock (accounts) return new List<Account>(accounts.Values); } }

        /// <summary>Listens on 127.0.0.1 (port 0: any free one).</summary>
        public static GameServer Start(int port)
        {
            return new GameServer(port);
        }

        GameServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Leaderboards = new Leaderboards(this);
            Handlers[(int)RpcType.Sync] = Sync;
            Handlers[(int)RpcType.UpdateProfileAudit] = (request, account) => { account.profile = Field(request.body, 2); return null; };
            Handlers[(int)RpcType.CompleteRestoreAudit] = (request, account) => null;
            Handlers[(int)RpcType.ConsumeRewards] = ConsumeRewards;
            Handlers[(int)RpcType.StartEvent] = (request, account) => new StartEventResp { result = StartEventResult.Ok }.ToBytes();
            Handlers[(int)RpcType.StartPurchase] = (request, account) => new StartPurchaseResp { result = StartPurchaseResult.Ok }.ToBytes();
            Handlers[(int)RpcType.ConsumePurchase] = ConsumePurchase;
            Handlers[(int)RpcType.GET_PLAYER_BASIC_INFO] = PlayerBasicInfo;
            new Alliances(this);
            Cms = new Cms(this);
            new Thread(Accept) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public static void Main(string[] args)
        {
            int port = 8000;
            string variable = Environment.GetEnvironmentVariable(ServerVariable);
            if (args.Length > 0)
                port = int.Parse(args[0]);
            else if (!string.IsNullOrEmpty(variable))
                port = int.Parse(variable.Substring(variable.LastIndexOf(':') + 1));

            using (var server = Start(port))
            {
                Console.WriteLine("Game server stand-in on 127.0.0.1:" + server.Port + " (client: " + ServerVariable + "=127.0.0.1:" + server.Port + "); Ctrl+C stops it");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            lock (clients)
                foreach (var client in clients)
                    client.Dispose();
        }

        void Accept()
        {
            while (!stopped)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                lock (clients) clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true, Name = "GameServer client" }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    while (!stopped)
                    {
                        byte[] header = ReadBlock(stream), payload = ReadBlock(stream);
                        if (header.Length == 0 && payload.Length == 0)
                        {
                            WriteFrame(stream, new byte[0], new byte[0]);
                            continue;
                        }
                        var request = externalizer.Parse<ClientServerMessageHeader>(header);
                        byte[] reply = Answer(request, payload);
                        if (Silent)
                            continue;
                        var replyHeader = new ServerClientMessageHeader
                        {
                            version = request.version, tokenid = request.tokenid, timestamp = DateUtils.DateTimeToUnixMs(DateTime.UtcNow),
                        };
                        if (Maintenance)
                        {
                            replyHeader.status = GatewayStatus.GW_MAINTENANCE;
                            reply = null;
                        }
                        else if (reply != null && request.supportsCompression && reply.Length > 512)
                        {
                            reply = NetworkUtils.Compress(reply);
                            replyHeader.compressed = true;
                        }
                        WriteFrame(stream, externalizer.GetBytes(replyHeader), reply);
                    }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                lock (clients) clients.Remove(client);
            }
        }

        byte[] Answer(ClientServerMessageHeader header, byte[] payload)
        {
            if (header.service == "userservice")
                return UserService(ProtoItem.FromBytes<BaseReq>(payload)).ToBytes();

            var batch = ProtoItem.FromBytes<BatchRequest>(payload);
            var response = new BatchResponse { id = batch.id, serverTime = DateUtils.DateTimeToUnixMs(DateTime.UtcNow) };
            Account account = null;
            lock (accounts)
                foreach (var a in accounts.Values)
                    if (a.ticket == batch.authenticationTicket)
                        account = a;
            if (account == null)
            {
                response.error = new RpcError { code = (int)ReqRepStatus.FORBIDDEN, message = "not logged in" };
                return response.ToBytes();
            }

            var responses = new List<Response>();
            foreach (var request in batch.requests)
            {
                bool cms = header.service == Cms.Service;
                lock (Received) Received.Add(header.service + " " + (cms ? ((pelvotro.cms.CMSType)request.rpcType).ToString() : ((RpcType)request.rpcType).ToString()));
                var answer = new Response { id = request.id, rpcType = request.rpcType };
                try
                {
                    Func<Request, Account, byte[]> handler;
                    lock (Handlers) (cms ? CmsHandlers : Handlers).TryGetValue(request.rpcType, out handler);
                    bool banned;
                    lock (Banned) banned = !cms && request.rpcType == (int)RpcType.Sync && Banned.Contains(account.clide);
                    if (banned)
                        answer.error = new RpcError { code = (int)ReqRepStatus.FORBIDDEN, message = "account banned" };
                    else
                        answer.body = handler != null ? handler(request, account) : new byte[0];
                }
                catch (Exception e)
                {
                    answer.error = new RpcError { code = (int)ReqRepStatus.ERROR, message = e.Message };
                }
                responses.Add(answer);
            }
            response.responses = responses.ToArray();
            return response.ToBytes();
        }

        BaseResp UserService(BaseReq request)
        {
            lock (Received) Received.Add("userservice " + request.type);
            var response = new BaseResp { id = request.id, type = request.type, status = ReqRepStatus.OK };
            lock (accounts)
            {
                if (request.type == ReqRepType.AllInOneLogin && request.reqAllInOneLogin != null)
                {
                    var login = request.reqAllInOneLogin;
                    Account account = null;
                    foreach (var a in accounts.Values)
                        if (!string.IsNullOrEmpty(login.username) ? a.username == login.username : !string.IsNullOrEmpty(login.cinta) && a.cinta == login.cinta)
                            account = a;
                    if (account == null)
                    {
                        account = new Account { clide = Guid.NewGuid().ToString("N"), cinta = Guid.NewGuid().ToString("N"), username = login.username };
                        accounts[account.clide] = account;
                    }
                    account.ticket = Guid.NewGuid().ToString("N");
                    response.clide = account.clide;
                    response.respAllInOneLogin = new RespAllInOneLogin
                    {
                        authenticationTicket = account.ticket, cinta = account.cinta,
                        expiryTime = DateUtils.DateTimeToUnixMs(DateTime.UtcNow.AddDays(1)),
                    };
                }
                else if (request.type == ReqRepType.RecoverLogin && request.reqRecoverLogin != null)
                {
                    Account account;
                    if (accounts.TryGetValue(request.reqRecoverLogin.recoveryCode, out account))
                        response.respRecoverLogin = new RespRecoverLogin { cinta = account.cinta };
                    else
                        response.status = ReqRepStatus.NOT_FOUND;
                }
            }
            return response;
        }

        static byte[] Sync(Request request, Account account)
        {
            var output = new ProtoOutput();
            if (account.profile != null)
                output.Write(1, account.profile);
            return output.GetBytes();
        }

        static byte[] ConsumeRewards(Request request, Account account)
        {
            var results = new List<ConsumeRewardResult>();
            foreach (string id in Strings(request.body, 1))
                results.Add(new ConsumeRewardResult { rewardId = id, result = ConsumeRewardResultStatus.Success });
            byte[] profile = Field(request.body, 2);
            if (profile != null)
                account.profile = profile;
            return new ConsumeRewardsResp { results = results.ToArray() }.ToBytes();
        }

        // Unpaid: every purchase is rejected, nothing is granted.
        static byte[] ConsumePurchase(Request request, Account account)
        {
            var output = new ProtoOutput();
            output.Write(1, new ConsumePurchaseResult { result = PurchaseResult.Rejected }.ToBytes());
            return output.GetBytes();
        }

        byte[] PlayerBasicInfo(Request request, Account account)
        {
            var output = new ProtoOutput();
            lock (accounts)
                foreach (string clide in Strings(request.body, 1))
                    if (accounts.ContainsKey(clide))
                        output.Write(1, new BasicPlayerInfo { serverClide = clide }.ToBytes());
            return output.GetBytes();
        }

        // The last length-delimited field of that number in a message, as its bytes (a sub-message's own bytes).
        static byte[] Field(byte[] message, int key)
        {
            byte[] found = null;
            var input = new ProtoInput(message);
            for (int k = input.ReadFieldHeader(); k != 0; k = input.ReadFieldHeader())
            {
                if (k == key) found = input.ReadBytes();
                else input.Skip();
            }
            return found;
        }

        static List<string> Strings(byte[] message, int key)
        {
            var found = new List<string>();
            var input = new ProtoInput(message);
            for (int k = input.ReadFieldHeader(); k != 0; k = input.ReadFieldHeader())
            {
                if (k == key) found.Add(input.ReadString());
                else input.Skip();
            }
            return found;
        }

        static void WriteFrame(Stream to, byte[] header, byte[] payload)
        {
            payload = payload ?? new byte[0];
            var frame = new MemoryStream();
            frame.Write(NetworkUtils.intToByteArray(header.Length), 0, 4);
            frame.Write(header, 0, header.Length);
            frame.Write(NetworkUtils.intToByteArray(payload.Length), 0, 4);
            frame.Write(payload, 0, payload.Length);
            to.Write(frame.ToArray(), 0, (int)frame.Length);
        }

        static byte[] ReadBlock(Stream from)
        {
            int length = NetworkUtils.byteArrayToInt(ReadExactly(from, 4));
            if (length < 0 || length > 64 * 1024 * 1024)
                throw new IOException("Bad frame length " + length);
            return ReadExactly(from, length);
        }

        static byte[] ReadExactly(Stream from, int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = from.Read(bytes, read, count - read);
                if (n <= 0)
                    throw new IOException("Client closed the connection");
                read += n;
            }
            return bytes;
        }
    }
}
