using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using pelvotro.alliances;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.alliances.rpc;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.pangolin.alliances;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using TorviNex.NetLib.Utils;
using Pangolin.Server;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Alliances
{
    // The alliance commands, over the client's rpc services and network engine, against the game-server stand-in on
    // loopback; each player logs in on a connection of its own. PlayerAlliance, GameService and SAComms wait for App
    // and the profile to build: until then the small classes at the bottom stand where they plug in.
    public class AllianceTests : IDisposable
    {
        readonly GameServer server = GameServer.Start(0);
        readonly List<Player> players = new List<Player>();

        public AllianceTests()
        {
            EngineLoop.Reset();
            AllianceRpcTypeRegistry.Register<JoinAllianceRequest>(RpcType.JoinAllianceRequest);
            AllianceRpcTypeRegistry.Register<LeaveAllianceRequest>(RpcType.LeaveAlliance);
            AllianceRpcTypeRegistry.Register<GetAllianceMembershipRequestsRequest>(RpcType.GetAllianceMembershipRequests);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            server.Dispose();
        }

        static bool RunUntil(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 5)
            {
                EngineLoop.Step();
                Thread.Sleep(2);
            }
            return condition();
        }

        Player LogIn(string name)
        {
            var player = new Player(server.Port) { name = name };
            player.services.Connect();
            Assert.True(RunUntil(() => player.services.Connected));
            var login = new AllInOneLoginCommand { LoginBy = LoginBy.CINTA };
            player.users.ExecuteCoroutine(login);
            Assert.True(RunUntil(() => player.services.Authentication != null && player.services.Authentication.Authorised));
            player.clide = player.services.Authentication.Clide;
            players.Add(player);
            return player;
        }

        // Runs a command to its answer; false when the server refused it.
        static bool Run(Player player, IRpcCommand command)
        {
            int errors = player.handler.errors.Count;
            player.game.Execute(command);
            Assert.True(RunUntil(() => command.HasReceived));
            return player.handler.errors.Count == errors;
        }

        static Alliance Create(Player leader, string name, AllianceType type)
        {
            var alliance = new Alliance() { Type = type };
            alliance.Data.name = name;
            alliance.Data.customData = new PangolinAllianceDataTO() { logo = "logo-wolf" };
            var member = new AllianceMember() { Clide = leader.clide, Name = leader.name, Role = AllianceRole.Leader };
            bool created = false;
            Assert.True(Run(leader, new CreateAllianceCommand(alliance, member, new AllianceMemberDataTO(), () => created = true, null)));
            Assert.True(created);
            return alliance;
        }

        static JoinAllianceResult Join(Player player, Alliance alliance)
        {
            var member = new AllianceMember() { Clide = player.clide, Name = player.name };
            member.CustomData.highscore = 4200;
            var results = new List<JoinAllianceResult>();
            Assert.True(Run(player, new JoinAllianceRequestCommand(alliance, member, results.Add, null)));
            return results.Single();
        }

        static AllianceMember Membership(Player player)
        {
            var heard = new List<GetAllianceMembershipResult>();
            AllianceEventBus.EventBus.AddOneShotListener<GetAllianceMembershipResult>(heard.Add);
            Assert.True(Run(player, new GetAllianceMembershipCommand(new AllianceMember())));
            return (AllianceMember)heard.Single().allianceMember;
        }

        static List<AllianceMember> Members(Player player, Alliance alliance)
        {
            Assert.True(Run(player, new GetAllianceMembersCommand(alliance, null, null)));
            return alliance.Members;
        }

        [Fact]
        public void ACreatedAllianceIsReadBackWithItsCreatorAsLeader()
        {
            Player leader = LogIn("Ada");
            Alliance created = Create(leader, "Night Riders", AllianceType.Closed);

            AllianceMember membership = Membership(leader);
            var read = new Alliance();
            Assert.True(Run(leader, new GetAllianceCommand(membership.AllianceId, read, null, null)));

            Assert.Equal((created.Id, AllianceRole.Leader), (membership.AllianceId, membership.Role));
            Assert.Equal(("Night Riders", AllianceType.Closed, 1), (read.Data.name, read.Type, read.MemberCount));
            Assert.Equal("logo-wolf", read.CustomData.logo);
            Assert.Equal(new[] { "Ada" }, Members(leader, read).Select(m => m.Name));
        }

        [Fact]
        public void AnAcceptedJoinRequestShowsInTheMemberList()
        {
            Player leader = LogIn("Ada"), applicant = LogIn("Bo");
            Alliance alliance = Create(leader, "Night Riders", AllianceType.OnRequest);

            Assert.Equal(JoinAllianceResult.REQUESTED_TO_JOIN, Join(applicant, alliance));
            Assert.Null(Membership(applicant));
            IAlliance seen = null;
            Assert.True(Run(leader, new GetAllianceMembershipRequestsCommand(alliance, null, a => seen = a, null)));
            var request = (AllianceMembershipRequest)seen.GetMembershipRequests().Single();
            Assert.Equal(("Bo", 4200L, AllianceMembershipRequestState.Pending), (request.Name, request.CustomData.highscore, request.State));

            var accepted = new List<AcceptJoinAllianceResult>();
            Assert.True(Run(leader, new AcceptJoinAllianceCommand(request, accepted.Add, null)));

            Assert.Equal(new[] { AcceptJoinAllianceResult.ACCEPTED }, accepted);
            AllianceMember joined = Members(leader, alliance).Single(m => m.Clide == applicant.clide);
            Assert.Equal(("Bo", AllianceRole.Member, 4200L, alliance), (joined.Name, joined.Role, joined.CustomData.highscore, joined.BaseAlliance));
            Assert.Equal(alliance.Id, Membership(applicant).AllianceId);
        }

        [Fact]
        public void LeavingLeavesThePlayerWithoutAnAlliance()
        {
            Player leader = LogIn("Ada"), member = LogIn("Bo");
            Alliance alliance = Create(leader, "Open Road", AllianceType.Public);
            Assert.Equal(JoinAllianceResult.JOINED, Join(member, alliance));

            bool left = false;
            Assert.True(Run(member, new LeaveAllianceCommand(alliance, Membership(member), () => left = true, null)));

            Assert.True(left);
            Assert.Null(Membership(member));
            Assert.Equal(new[] { leader.clide }, Members(leader, alliance).Select(m => m.Clide));
        }

        [Fact]
        public void AFailingCommandReachesTheErrorHandle()
        {
            Player player = LogIn("Ada");
            var errors = new List<string>();
            bool got = false;

            Assert.False(Run(player, new GetAllianceCommand("no-such-alliance", new Alliance(), () => got = true, (code, message) =>
            {
                errors.Add(code + " " + message);
                return true;
            })));

            Assert.False(got);
            Assert.Equal(new[] { (int)ReqRepStatus.ERROR + " no such alliance" }, errors);
        }

        class Player
        {
            public readonly HandlerDouble handler = new HandlerDouble();
            public readonly RpcServices services;
            public readonly UserServiceDouble users = new UserServiceDouble();
            public readonly GameServiceDouble game = new GameServiceDouble();
            public string clide, name;

            public Player(int port)
            {
                services = RpcServices.Create(new RpcServicesConfig
                {
                    AutoPauseResume = false,
                    NetConfig = new NetworkConfiguration { host = "127.0.0.1", port = port, useSsl = false, retryCount = 0, connectionTimeout = 2000, responseTimeout = 2000 },
                }, handler, new GameObject("Player"));
                services.Register(users);
                services.Register(game);
            }
        }

        // Where SAComms plugs in: keeps the errors no command took; only an OK gateway status lets a reply through.
        class HandlerDouble : IRpcServicesHandler
        {
            public readonly List<RpcError> errors = new List<RpcError>();
            public string AppVersion { get { return "1.0"; } }
            public void OnNetworkConnected() { }
            public void OnNetworkDisconnected() { }
            public void OnNetworkError(NetworkErrorType errorType) { }
            public void PopulateClientServerHeader(ClientServerMessageHeader header) { }
            public void ReceivedUnhandledError(RpcError error) { errors.Add(error); }
            public bool ReceiveServerClientHeader(ServerClientMessageHeader header) { return header.status == GatewayStatus.GW_OK; }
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
