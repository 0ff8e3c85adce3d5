/*
 * Boots the whole game against a local game server and drives it frame by frame through login,
 * offline edits, timeouts, server errors, maintenance, rewards in the sync, compressed replies,
 * keep-alives, an unreachable gateway and bans. Online is the readiness check used throughout:
 * connected, with the initial sync done. AskToStartEvent is the request most tests use to probe
 * whether the server answers. Most tests use the server that BootedGame starts. The login and ban
 * tests pass in one server and boot several games against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pangolin.Server;
using Pangolin.Tests.Support;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using Xunit;

namespace Pangolin.Tests.Network
{
    // The game's network (NetworkManager, PangolinComms/SAComms, the user and game services over the network engine) as
    // the booted game runs it, against the game-server stand-in on loopback.
    public class RpcTests
    {
        /// <summary>
        /// Being connected isn't enough, because requests sent before the initial sync can be
        /// answered against a stale profile.
        /// </summary>
        static bool Online(BootedGame game)
        {
            var network = game.App.Network;
            return network.State == NetworkManager.NetworkState.Connected && network.HaveDoneInitialSync;
        }

        // Asks the server, as an event that must go online to start does, and steps until the answer (null: none came).
        static StartEventResp AskToStartEvent(BootedGame game, int maxFrames = 300)
        {
            var answers = new List<StartEventResp>();
            game.App.StartCoroutine(game.App.Network.RequestEventStart("spring-event", answers.Add));
            // This asserts only that the callback ran within maxFrames frames, not that it ran
            // with an answer.
            Assert.True(game.Step(() => answers.Count > 0, maxFrames));
            return answers[0];
        }

        [Fact]
        public void ALoginGivesTheDeviceAnIdentityThatARestartLogsInToAgain()
        {
            using (var server = GameServer.Start(0))
            {
                string clide;
                using (var game = new BootedGame("rpc-login", server))
                {
                    // Booting on a new device creates exactly one account, and the client's ticket
                    // must match it field by field.
                    var account = server.Accounts.Single();
                    var ticket = game.App.Network.Comms.Services.Authentication;
                    Assert.Equal((account.clide, account.cinta, account.ticket), (ticket.Clide, ticket.Cinta, ticket.Ticket));
                    clide = game.App.Profile.ServerClide;
                }
                // Because newDevice is false, the second boot reuses the stored identity: same
                // clide, still only one account on the server.
                using (var game = new BootedGame("rpc-login", server, newDevice: false))
                {
                    Assert.True(Online(game));
                    Assert.Equal(clide, game.App.Profile.ServerClide);
                    Assert.Single(server.Accounts);
                }
            }
        }

        [Fact]
        public void AProfileChangedWhileOfflineIsSentOnReconnectAndKept()
        {
            using (var game = new BootedGame("rpc-offline"))
            {
                var network = game.App.Network;
                network.Comms.Services.Disconnect(0f);
                game.App.Profile.SetName("Zed");
                // The offline name change is queued as an UpdateProfileAuditCommand within 10
                // frames, while the network stays disconnected.
                Assert.True(game.Step(() => network.NetworkRequests.OfType<UpdateProfileAuditCommand>().Any(), 10));
                Assert.Equal(NetworkManager.NetworkState.Disconnected, network.State);

                // The network logs in again after its reconnect interval; the sync's older profile does not replace the change.
                Assert.True(game.Step(() => Online(game) && network.NetworkRequests.Count == 0 && !network.IsAwaitingResponses, 1000));
                var account = game.Server.Accounts.Single();
                // The server's stored profile bytes decode to the new name, which shows the queued
                // change was sent after the reconnect.
                Assert.Equal("Zed", valvivex.ProtoItem.FromBytes<UserProfileTO>(account.profile).Name);
                Assert.Equal(("Zed", account.clide), (game.App.Profile.Name, game.App.Profile.ServerClide));
            }
        }

        [Fact]
        public void ARequestWithoutAnswerTimesOutAndTheNextOneIsAnswered()
        {
            using (var game = new BootedGame("rpc-timeout"))
            {
                // With a 300 ms response timeout, the request to the silent server gives up and
                // the callback gets null.
                GameConfigHandler.Instance.Data.NetworkConfig.responseTimeout = 300;
                game.Server.Silent = true;
                Assert.Null(AskToStartEvent(game));

                game.Server.Silent = false;
                Assert.Equal(StartEventResult.Ok, AskToStartEvent(game).result);
                // A timed-out request leaves the connection up.
                Assert.True(Online(game));
            }
        }

        [Fact]
        public void AServerErrorIsReportedAsUnhandledAndTheRequestGetsNoAnswer()
        {
            using (var game = new BootedGame("rpc-error"))
            {
                // Replaces only the StartEvent handler, so login and sync still work.
                game.Server.Handlers[(int)RpcType.StartEvent] = (request, account) => throw new InvalidOperationException("no such event");

                Assert.Null(AskToStartEvent(game, 100));
                // The server's exception message reaches the client's log exactly once.
                Assert.Equal(1, game.Logged("Unhandled rpc error", "no such event"));
                Assert.True(Online(game));
            }
        }

        [Fact]
        public void AGatewayInMaintenanceShowsTheMaintenanceDialogUntilTheGameLogsInAgain()
        {
            using (var game = new BootedGame("rpc-maintenance"))
            {
                game.Server.Maintenance = true;
                Assert.Null(AskToStartEvent(game));
                // The maintenance status on the reply sets the profile's flag, and the dialog
                // opens within 60 frames.
                Assert.True(game.App.Profile.IsInMaintenanceMode);
                Assert.True(game.Step(() => game.App.ActiveMaintenanceModeDialog != null, 60));

                // The network logs in again after its interval; the login that finds the gateway back closes the dialog.
                game.Server.Maintenance = false;
                Assert.True(game.Step(() => Online(game) && game.App.ActiveMaintenanceModeDialog.IsClosed, 1000));
                Assert.False(game.App.Profile.IsInMaintenanceMode);
                // Two logins in total: one at boot and the one that found the gateway back.
                Assert.Equal(2, game.Server.Received.Count(r => r == "userservice AllInOneLogin"));
                Assert.Equal(StartEventResult.Ok, AskToStartEvent(game).result);
            }
        }

        [Fact]
        public void RewardsASyncGrantsAreClaimedFromTheServerAndReachTheProfile()
        {
            using (var game = new BootedGame("rpc-rewards"))
            {
                var claimed = new List<ServerRewardClaimCompleteEvent>();
                game.App.Bus.AddListener<ServerRewardClaimCompleteEvent>(claimed.Add);
                int premium = game.App.Profile.Resources.Get(ResourceType.PremiumCurrency);
                var gift = new CurrencyReward { Id = "gift", Currency = new Resource { type = ResourceType.PremiumCurrency, amount = 25 } };
                var sync = game.Server.Handlers[(int)RpcType.Sync];
                // The sync reply becomes the original sync's bytes followed by an encoded SyncResp
                // holding only the gift.
                game.Server.Handlers[(int)RpcType.Sync] = (request, account) => sync(request, account).Concat(new SyncResp { rewards = new Reward[] { gift } }.ToBytes()).ToArray();

                game.App.Network.Comms.Services.Disconnect(0f); // the next login syncs again
                Assert.True(game.Step(() => claimed.Count > 0, 1000));

                Assert.Equal("gift", claimed[0].Rewards.Single().Id);
                // The claimed 25 premium currency is added to the amount read before the sync.
                Assert.Equal(premium + 25, game.App.Profile.Resources.Get(ResourceType.PremiumCurrency));
                Assert.Contains("gameservice ConsumeRewards", game.Server.Received);
            }
        }

        [Fact]
        public void ALargeReplyComesGzippedAndIsRead()
        {
            using (var game = new BootedGame("rpc-gzip"))
            {
                // A reply over 512 bytes is compressed; the client skips the padding field it does not know.
                game.Server.Handlers[(int)RpcType.StartEvent] = (request, account) =>
                {
                    var output = new valvivex.ProtoOutput();
                    output.Write(1, (uint)StartEventResult.EventNotStarted);
                    // The 4000-character field 99 pushes the reply far past 512 bytes.
                    output.Write(99, new string('x', 4000));
                    return output.GetBytes();
                };

                Assert.Equal(StartEventResult.EventNotStarted, AskToStartEvent(game).result);
            }
        }

        [Fact]
        public void KeepAlivesHoldAnIdleConnectionPastTheReadTimeout()
        {
            using (var game = new BootedGame("rpc-keepalive"))
            {
                var config = game.App.Network.Comms.Services.Config.NetConfig;
                // The keep-alive interval is well below the read timeout, and both are far below
                // the 1500 ms idle period. The disconnect and the wait for Online reopen the
                // connection after these values are set.
                config.keepAliveTimer = 100;
                config.soReadTimeout = 500;
                game.App.Network.Comms.Services.Disconnect(0f);
                Assert.True(game.Step(() => Online(game), 1000));

                var idle = System.Diagnostics.Stopwatch.StartNew();
                game.Step(() => idle.ElapsedMilliseconds > 1500, 1000);

                Assert.True(Online(game));
                // A dropped connection would have logged "lost".
                Assert.Equal(0, game.Logged("lost"));
            }
        }

        [Fact]
        public void WhenTheGatewayCannotBeReachedTheNetworkGoesBackToDisconnectedAndTriesAgain()
        {
            using (var game = new BootedGame("rpc-unreachable"))
            {
                game.Server.Dispose();
                // Each failed login leaves the network disconnected, so that it logs in again after its interval.
                Assert.True(game.Step(() => game.Logged("Network error CONNECT_FAILED") >= 2, 1000));
                // After the failed logins, the network must be back in Disconnected within 10
                // frames.
                Assert.True(game.Step(() => game.App.Network.State == NetworkManager.NetworkState.Disconnected, 10));
            }
        }

        [Fact]
        public void AnAccountTheServerBannedGetsTheSuspendedDialogAndAnotherDoesNot()
        {
            using (var server = GameServer.Start(0))
            {
                // Both the suspended dialog and the extra.info file in persistentDataPath must be
                // present for an account to count as suspended.
                Func<BootedGame, bool> suspended = game => game.App.RootUI.Dialogs.CurrentDialog.name.StartsWith("AccountSuspendedDialog")
                    && System.IO.File.Exists(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "extra.info"));
                using (var game = new BootedGame("rpc-banned", server))
                {
                    // The ban takes effect on the next login's sync, which the disconnect below
                    // forces.
                    lock (server.Banned) server.Banned.Add(game.App.Profile.ServerClide);
                    game.App.Network.Comms.Services.Disconnect(0f); // the next login syncs again

                    Assert.True(game.Step(() => suspended(game), 1000));
                    // The sync refusal is logged exactly once with the ban reason.
                    Assert.Equal(1, game.Logged("Sync refused", "account banned"));
                }
                // A second device on the same server gets a fresh clide that isn't in Banned, so
                // it comes online without the dialog.
                using (var game = new BootedGame("rpc-not-banned", server))
                    Assert.True(Online(game) && !suspended(game));
            }
        }
    }
}
