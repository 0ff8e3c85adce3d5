using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.pangolin.commands;
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using TorviNex.NetLib.Utils;
using UnityEngine;
using Xunit;
using Pangolin.Server;

namespace Pangolin.Tests.Network
{
    // The client's RpcServices, rpc services and commands over the network engine, against the game-server stand-in
    // on loopback. SAComms, UserService and GameService wait for App and the profile TOs to build: until then the
    // three small classes at the bottom stand where they plug in (the handler, and the two services' own headers).
    public class RpcTests : IDisposable
    {
        readonly GameServer server = GameServer.Start(0);
        readonly HandlerDouble handler = new HandlerDouble();
        readonly RpcServices services;
        readonly UserServiceDouble users = new UserServiceDouble();
        readonly GameServiceDouble game = new GameServiceDouble();
        readonly int mainThread = Thread.CurrentThread.ManagedThreadId;

        public RpcTests()
        {
            EngineLoop.Reset();
            services = RpcServices.Create(new RpcServicesConfig
            {
                AutoPauseResume = false,
                NetConfig = new NetworkConfiguration
                {
                    host = "127.0.0.1", port = server.Port, useSsl = false, retryCount = 0, connectionTimeout = 2000, responseTimeout = 400,
                },
            }, handler);
            services.Register(users);
            services.Register(game);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            server.Dispose();
        }

        static bool RunUntil(Func<bool> condition, double seconds = 5)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                EngineLoop.Step();
                Thread.Sleep(2);
            }
            return condition();
        }

        AllInOneLoginCommand Login(string cinta = null)
        {
            if (!services.Connected)
            {
                services.Connect();
                Assert.True(RunUntil(() => services.Connected));
            }
            var login = new AllInOneLoginCommand { LoginBy = LoginBy.CINTA, Cinta = cinta };
            users.ExecuteCoroutine(login);
            Assert.True(RunUntil(() => login.CallStatus.Status != NetworkCallStatus.New));
            return login;
        }

        StartEventCommand StartEvent(List<StartEventResp> answers)
        {
            var cmd = new StartEventCommand("spring-event", answers.Add);
            game.Execute(cmd);
            return cmd;
        }

        [Fact]
        public void ALoginGivesANewDeviceAnIdentityThatItsCintaFindsAgain()
        {
            AllInOneLoginCommand first = Login();
            var account = server.Accounts.Single();

            Assert.Equal((account.clide, account.cinta, account.ticket), (first.AuthTicket.Clide, first.AuthTicket.Cinta, first.AuthTicket.Ticket));
            Assert.Same(first.AuthTicket, services.Authentication);
            Assert.Equal(new[] { mainThread }, handler.threads.Distinct());

            AllInOneLoginCommand again = Login(first.AuthTicket.Cinta);
            Assert.Equal(first.AuthTicket.Clide, again.AuthTicket.Clide);
            Assert.Single(server.Accounts);
        }

        [Fact]
        public void ACommandQueuedWhileOfflineIsSentOnConnect()
        {
            Login();
            services.Disconnect(0f);
            Assert.Equal(1, handler.disconnects);

            var answers = new List<StartEventResp>();
            StartEventCommand cmd = StartEvent(answers);
            RunUntil(() => false, 0.2);
            Assert.Equal(NetworkCallStatus.New, cmd.CallStatus.Status);
            Assert.DoesNotContain("gameservice StartEvent", server.Received);

            services.Connect();
            Assert.True(RunUntil(() => answers.Count > 0));
            Assert.Equal(StartEventResult.Ok, answers[0].result);
            Assert.True(cmd.HasReceived);
        }

        [Fact]
        public void ARequestWithoutAnswerFailsWhenItsTimeIsUp()
        {
            Login();
            server.Silent = true;

            var answers = new List<StartEventResp>();
            StartEventCommand cmd = StartEvent(answers);
            Assert.True(RunUntil(() => cmd.CallStatus.Status != NetworkCallStatus.New));

            Assert.Equal(NetworkCallStatus.Failed, cmd.CallStatus.Status);
            Assert.Empty(answers);
            Assert.Empty(handler.errors);
        }

        [Fact]
        public void AServerErrorGoesToTheHandlerAndNotToTheCommandsAnswer()
        {
            Login();
            server.Handlers[(int)RpcType.StartEvent] = (request, account) => throw new InvalidOperationException("no such event");

            var answers = new List<StartEventResp>();
            StartEventCommand cmd = StartEvent(answers);
            Assert.True(RunUntil(() => handler.errors.Count > 0));

            Assert.Equal(((int)ReqRepStatus.ERROR, "no such event"), (handler.errors[0].code, handler.errors[0].message));
            Assert.Empty(answers);
            Assert.True(cmd.HasReceived);
        }

        [Fact]
        public void AGatewayInMaintenanceReachesTheHandlerAndTheLoginGetsNoTicket()
        {
            server.Maintenance = true;

            AllInOneLoginCommand login = Login();

            Assert.Equal(new[] { GatewayStatus.GW_MAINTENANCE }, handler.statuses);
            Assert.Null(login.AuthTicket);
            Assert.Null(services.Authentication);
        }

        [Fact]
        public void ALargeReplyComesGzippedAndIsRead()
        {
            Login();
            // A reply over 512 bytes is compressed; the client skips the padding field it does not know.
            server.Handlers[(int)RpcType.StartEvent] = (request, account) =>
            {
                var output = new valvivex.ProtoOutput();
                output.Write(1, (uint)StartEventResult.EventNotStarted);
                output.Write(99, new string('x', 4000));
                return output.GetBytes();
            };

            var answers = new List<StartEventResp>();
            StartEvent(answers);

            Assert.True(RunUntil(() => answers.Count > 0));
            Assert.Equal(StartEventResult.EventNotStarted, answers[0].result);
        }

        [Fact]
        public void KeepAlivesHoldAnIdleConnectionPastTheReadTimeout()
        {
            services.Config.NetConfig.keepAliveTimer = 100;
            services.Config.NetConfig.soReadTimeout = 500;
            Login();

            RunUntil(() => false, 1.5);

            Assert.True(services.Connected);
            Assert.Equal(0, handler.disconnects);
        }

        [Fact]
        public void AGatewayThatCannotBeReachedIsAFatalErrorAndFailsWhatWaited()
        {
            services.Config.NetConfig.port = ClosedPort();
            services.Config.NetConfig.retryCount = 1;
            services.Config.NetConfig.retryWaitTime = 50;
            services.Connect();
            var login = new AllInOneLoginCommand();
            users.Execute(login);

            Assert.True(RunUntil(() => handler.fatal.Count > 0));
            Assert.Equal(new[] { NetworkErrorType.CONNECT_FAILED }, handler.fatal);
            Assert.Equal(NetworkCallStatus.Failed, login.CallStatus.Status);
            Assert.False(services.HasConnection);
        }

        static int ClosedPort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Where SAComms plugs in: records what reaches it; only an OK gateway status lets a reply through.
        class HandlerDouble : IRpcServicesHandler
        {
            public readonly List<int> threads = new List<int>();
            public readonly List<GatewayStatus> statuses = new List<GatewayStatus>();
            public readonly List<RpcError> errors = new List<RpcError>();
            public readonly List<NetworkErrorType> fatal = new List<NetworkErrorType>();
            public int disconnects;

            public string AppVersion { get { return "1.0"; } }
            public void OnNetworkConnected() { threads.Add(Thread.CurrentThread.ManagedThreadId); }
            public void OnNetworkDisconnected() { disconnects++; }
            public void OnNetworkError(NetworkErrorType errorType) { fatal.Add(errorType); }
            public void PopulateClientServerHeader(ClientServerMessageHeader header) { }
            public void ReceivedUnhandledError(RpcError error) { errors.Add(error); }

            public bool ReceiveServerClientHeader(ServerClientMessageHeader header)
            {
                threads.Add(Thread.CurrentThread.ManagedThreadId);
                if (header.status != GatewayStatus.GW_OK)
                    statuses.Add(header.status);
                return header.status == GatewayStatus.GW_OK;
            }
        }

        // Where UserService plugs in: a reply counts when the service says OK.
        class UserServiceDouble : AbstractUserService
        {
            protected override bool ReceivedResponseHeader(BaseResp header) { return header.status == ReqRepStatus.OK; }
        }

        // Where GameService plugs in: the game service's name, without its own headers.
        class GameServiceDouble : AbstractRpcService<ResponseHeader, ResponseHeader, ResponseHeader, ResponseHeader>
        {
            public override string ServiceName { get { return "gameservice"; } }
            protected override void PopulateBatchRequestHeader(ResponseHeader header) { }
            protected override bool ReceivedBatchResponseHeader(ResponseHeader header) { return true; }
            protected override bool ReceivedResponseHeader(ResponseHeader header) { return true; }
        }
    }
}
