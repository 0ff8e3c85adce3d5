/*
 * Opens a second connection to the booted game's server with RPC services of its own, logs in a
 * new account, then sends commands as that player. The constructor connects, logs in and reads the
 * account's Clide. While it waits it steps the booted game's frame loop, so it must run after the
 * game has booted. Run sends one command at a time through the game service and waits the same
 * way. The nested handler and user service accept a reply only when its status is OK, the game
 * service accepts any header, and an RPC error that no command handles throws.
 */
using System;
using pelvotro.network;
using pelvotro.pangolin.commands;
using pelvotro.network.proto;
using pelvotro.pangolin.network;
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using TorviNex.NetLib.Utils;
using Xunit;

namespace Pangolin.Tests.Support
{
    // Another player's device on the server stand-in the booted game logs in to: a connection and account of its own,
    // sending the game's commands as that player (a rival in a league room, a holiday group or the global leaderboard).
    public sealed class OtherPlayer
    {
        readonly BootedGame game;
        readonly RpcServices services;
        readonly GameService service = new GameService();
        public readonly string Clide;

        public OtherPlayer(BootedGame game)
        {
            this.game = game;
            // With no retries and two-second timeouts, a server that does not answer shows up as a
            // failed 500-frame wait below rather than being retried.
            services = RpcServices.Create(new RpcServicesConfig
            {
                AutoPauseResume = false,
                NetConfig = new NetworkConfiguration { host = "127.0.0.1", port = game.Started.Server.Port, useSsl = false, retryCount = 0, connectionTimeout = 2000, responseTimeout = 2000 },
            }, new Handler());
            var users = new UserService();
            services.Register(users);
            services.Register(service);
            services.Connect();
            // Waiting through the booted game keeps its frames running while this connection comes
            // up. With Step's 2 ms sleep, 500 frames allow at least a second.
            Assert.True(game.Step(() => services.Connected, 500));
            var login = new AllInOneLoginCommand { LoginBy = LoginBy.CINTA };
            users.ExecuteCoroutine(login);
            // Any status past New ends the wait, not only a success.
            Assert.True(game.Step(() => login.CallStatus.Status != NetworkCallStatus.New, 500));
            // The Clide is what the tests use to find this player on the server.
            Clide = login.AuthTicket.Clide;
        }

        public T Run<T>(T command) where T : IRpcCommand
        {
            // Returns as soon as the command is queued. The frame loop then runs until a reply
            // arrives.
            service.Execute(command);
            Assert.True(game.Step(() => command.CallStatus.Status != NetworkCallStatus.New, 500));
            // The command is handed back only when its status has moved on and a reply has been
            // received.
            Assert.True(command.HasReceived);
            return command;
        }

        // The plain service handlers a device of the test's own uses (the game's are App's).
        internal class Handler : IRpcServicesHandler
        {
            public string AppVersion { get { return "1.0"; } }
            public void OnNetworkConnected() { }
            public void OnNetworkDisconnected() { }
            public void OnNetworkError(NetworkErrorType errorType) { }
            public void PopulateClientServerHeader(ClientServerMessageHeader header) { }
            /// <summary>
            /// Turns an error that no command handled into an exception that fails the test.
            /// </summary>
            public void ReceivedUnhandledError(RpcError error) { throw new InvalidOperationException(error.message); }
            /// <summary>
            /// Only a gateway status of GW_OK lets the message through.
            /// </summary>
            public bool ReceiveServerClientHeader(ServerClientMessageHeader header) { return header.status == GatewayStatus.GW_OK; }
        }

        internal class UserService : AbstractUserService
        {
            protected override bool ReceivedResponseHeader(BaseResp header) { return header.status == ReqRepStatus.OK; }
        }

        internal class GameService : AbstractRpcService<ResponseHeader, ResponseHeader, ResponseHeader, ResponseHeader>
        {
            public override string ServiceName { get { return "gameservice"; } }
            protected override void PopulateBatchRequestHeader(ResponseHeader header) { }
            protected override bool ReceivedBatchResponseHeader(ResponseHeader header) { return true; }
            protected override bool ReceivedResponseHeader(ResponseHeader header) { return true; }
        }
    }
}
