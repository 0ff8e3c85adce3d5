using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using pelvotro.pangolin.Util;
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using Pangolin.Server;
using TorviNex.NetLib.Utils;
using UnityEngine;
using valvivex;
using Xunit;

namespace Pangolin.Tests.Holidays
{
    // The holidays, leaderboards and live events through the profile's models and the game's commands, against the
    // game-server stand-in on loopback; the app holding the profile is not started.
    public class HolidayModelTests : IDisposable
    {
        class Clock : IDateTimeProvider
        {
            public DateTime Now;
            public DateTime GetUtcNow() { return Now; }
        }

        class Host : MonoBehaviour
        {
        }

        readonly GameServer server = GameServer.Start(0);
        readonly RpcServices services;
        readonly UserServiceDouble users = new UserServiceDouble();
        readonly GameServiceDouble game = new GameServiceDouble();

        public HolidayModelTests()
        {
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-holiday-tests"));
            Directory.CreateDirectory(Application.persistentDataPath);
            foreach (string file in new[] { "HolidayLeagueRoom", "LeagueRoom" })
                File.Delete(Path.Combine(Application.persistentDataPath, file));
            EngineLoop.Reset();
            GameConfigHandler.Instance.Data.SystemConfig.holidayLeaderboardTimeToLive = new[] { new EnvironmentDuration { value = TimeSpan.FromDays(7) } };
            services = RpcServices.Create(new RpcServicesConfig
            {
                AutoPauseResume = false,
                NetConfig = new NetworkConfiguration { host = "127.0.0.1", port = server.Port, useSsl = false, retryCount = 0, connectionTimeout = 2000, responseTimeout = 2000 },
            }, new HandlerDouble());
            services.Register(users);
            services.Register(game);
        }

        public void Dispose()
        {
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GameConfigHandler.Instance.Data.holidays = new HolidayConfig[0];
            EngineLoop.Reset();
            server.Dispose();
        }

        HolidayConfig Holiday(DateTime show)
        {
            var holiday = new HolidayConfig
            {
                id = "spring", showDate = show,
                timings = new HolidayTimings
                {
                    visibleDuration = TimeSpan.FromHours(1), registrationOpenDuration = TimeSpan.FromHours(2), registrationDuration = TimeSpan.FromHours(4),
                    leaderboardDuration = TimeSpan.FromHours(3), leaderboardStabilization = TimeSpan.FromMinutes(30), resultsDuration = TimeSpan.FromHours(1),
                },
                mechanics = new HolidayMechanics
                {
                    groupSize = 10,
                    rewardTiers = new[]
                    {
                        new HolidayRewardTier
                        {
                            rankTop = 1, rankBottom = 3,
                            rewards = new[] { new RewardTemplate { reward = new CurrencyReward { Currency = new Resource { type = ResourceType.SoftCurrency1, amount = 250 } } } },
                        },
                    },
                },
            };
            GameConfigHandler.Instance.Data.holidays = new[] { holiday };
            server.Leaderboards.Config = GameConfigHandler.Instance.Data;
            return holiday;
        }

        // The profile of the app, which is not started, for the player who logged in last.
        PlayerProfile AppProfile(string clide, params StatEntryTO[] stats)
        {
            var util = new PlayerProfileUtil(new pelvotro.eventbus.EventBus());
            File.Delete(PlayerProfileUtil.ProfilePath);
            util.LoadFromDisk();
            UserProfileTO to = util.Profile.PopulateToTO();
            to.ServerClide = clide;
            to.Name = "Me";
            to.Stats = stats;
            util.Profile.PopulateFromTO(to);

            var go = new GameObject("App");
            go.SetActive(false);
            App app = go.AddComponent<App>();
            app.ProfileUtil = util;
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, app);
            return util.Profile;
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

        string LoginNewPlayer()
        {
            if (!services.Connected)
            {
                services.Connect();
                Assert.True(RunUntil(() => services.Connected));
            }
            var login = new AllInOneLoginCommand { LoginBy = LoginBy.CINTA };
            users.ExecuteCoroutine(login);
            Assert.True(RunUntil(() => login.CallStatus.Status != NetworkCallStatus.New));
            return login.AuthTicket.Clide;
        }

        T Run<T>(T command) where T : IRpcCommand
        {
            game.Execute(command);
            Assert.True(RunUntil(() => command.CallStatus.Status != NetworkCallStatus.New));
            Assert.True(command.HasReceived);
            return command;
        }

        static StatEntryTO Stat(StatType stat, long amount)
        {
            return new StatEntryTO { Stat = stat, Amount = amount };
        }

        [Fact]
        public void AHolidayMovesThroughItsStatesWithTheClockAndItsTierIsClaimedOnce()
        {
            DateTime show = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            HolidayConfig holiday = Holiday(show);
            var clock = new Clock { Now = show.AddHours(-1) };
            var profile = new PlayerProfile();
            profile.InitNewProfile();
            var seen = new List<string>();
            profile.EventBus.AddListener<HolidayStateChange>(change => seen.Add(change.oldState + ">" + change.newState));
            new GameObject("host").AddComponent<Host>().StartCoroutine(profile.Holidays.EventFirerTask(clock));
            EngineLoop.Step();

            Action<DateTime> at = time => { clock.Now = time; EngineLoop.Step(); };
            at(show.AddMinutes(1));
            at(show.AddHours(1).AddMinutes(1));
            DateTime groupEnd = holiday.GetHolidayRegistrationOpenEnd() + holiday.timings.leaderboardDuration;
            profile.Holidays.ReceivedHolidayStart(holiday, "spring-1", groupEnd);
            EngineLoop.Step();
            at(holiday.GetHolidayRegistrationOpenEnd().AddMinutes(1));
            at(groupEnd.AddMinutes(1));
            Assert.False(profile.Holidays.HaveHolidayToClaim(clock.Now));
            at(groupEnd.AddMinutes(31));

            Assert.Equal(new[]
            {
                "Inactive>Visible", "Visible>Registration", "Registration>RegisteredAwaitingStart",
                "RegisteredAwaitingStart>Running", "Running>CompleteProcessing", "CompleteProcessing>CompleteResults",
            }, seen);
            Assert.True(profile.Holidays.HaveHolidayToClaim(clock.Now));

            int coins = profile.Resources.Get(ResourceType.SoftCurrency1);
            int claims = 0;
            profile.EventBus.AddListener<HolidayRewardsClaimed>(claimed => claims++);
            profile.Holidays.ApplyTierRewards(holiday, 0);

            Assert.Equal((coins + 250, 1), (profile.Resources.Get(ResourceType.SoftCurrency1), claims));
            Assert.False(profile.Holidays.HaveHolidayToClaim(clock.Now));
            var reloaded = new PlayerProfile();
            reloaded.PopulateFromTO(profile.PopulateToTO());
            Assert.True(reloaded.Holidays.IsRegisteredFor(holiday));
            Assert.False(reloaded.Holidays.HaveHolidayToClaim(clock.Now));
        }

        [Fact]
        public void AHolidayLeaderboardFetchedIsRankedWithThePlayersOwnScoreAsItIsNow()
        {
            HolidayConfig holiday = Holiday(DateTime.UtcNow.AddHours(-4));
            LoginNewPlayer();
            var rival = Run(new StartHolidayCommand(holiday, new UserProfileTO { Name = "Rival", Stats = new[] { Stat(StatType.HolidayScore, 40) } }));
            string me = LoginNewPlayer();
            var mine = Run(new StartHolidayCommand(holiday, new UserProfileTO { Stats = new[] { Stat(StatType.HolidayScore, 30) } }));
            Assert.Equal(rival.LeaderboardGroupId, mine.LeaderboardGroupId);

            // A race since: the player has 120 now; the server still ranks them second.
            PlayerProfile profile = AppProfile(me, Stat(StatType.HolidayScore, 120));
            profile.Holidays.ReceivedHolidayStart(holiday, mine.LeaderboardGroupId, mine.LeaderboardEndTime.Value);
            var board = Run(new GetHolidayLeaderboardCommand(mine.LeaderboardGroupId));
            Assert.Equal(me, board.Entries[1].Clide);

            var missing = new List<string>();
            profile.Holidays.LeaderboardModel.GetMissingInfo(board.Entries, missing);
            profile.Holidays.LeaderboardModel.ReceiveNewData(board.Entries.ToList());

            List<LeagueRoomEntryModel> entries = profile.Holidays.LeaderboardModel.Entries;
            Assert.Equal(2, missing.Count);
            Assert.Equal((me, "Me"), (entries[0].Clide, entries[0].Name));
            Assert.Equal(new[] { 120L, 40L }, entries.Select(e => e.Score));
            Assert.Equal(0, profile.Holidays.LeaderboardPosition);
        }

        [Fact]
        public void ALeagueRoomEntryIsUpdatedAfterARace()
        {
            LoginNewPlayer();
            Run(new UpdateLeagueRoomCommand(new LeagueRoomModel(), "tier-1", new UserProfileTO { Name = "Rival", Stats = new[] { Stat(StatType.HighScore, 800) } }));
            string me = LoginNewPlayer();
            PlayerProfile profile = AppProfile(me, Stat(StatType.HighScore, 500));
            var room = new LeagueRoomModel();
            var told = new List<List<LeagueRoomEntryModel>>();
            room.RefreshLeagueRoomEntries.AddListener(told.Add);

            Run(new UpdateLeagueRoomCommand(room, "tier-1", profile.PopulateToTO()));
            Assert.Equal(new[] { 800L, 500L }, room.Entries.Select(e => e.Score));
            Assert.Equal(me, room.Entries[1].Clide);

            // The race ends with a new best; offline, the room kept ranks the player by it; online the server does too.
            profile.UpdateScoreStats(1000);
            room.SetLeagueRoom(null);
            Assert.Equal((me, 1000L), (room.Entries[0].Clide, room.Entries[0].Score));
            Run(new UpdateLeagueRoomCommand(room, "tier-1", profile.PopulateToTO()));

            Assert.Equal(new[] { 1000L, 800L }, room.Entries.Select(e => e.Score));
            Assert.Equal(3, told.Count);
        }

        [Fact]
        public void AnEventMissionStartedAndCompletedReachesTheServerAfterBeingKeptOnTheDevice()
        {
            LoginNewPlayer();
            var started = new StartEventMissionRpcCommand();
            started.Load(ProtoItem.FromBytes<PersistedStartEventMission>(new StartEventMissionRpcCommand("spring-event", "mission-1").Save().ToBytes()));
            Run(started);

            var done = new CompleteEventMissionRpcCommand("spring-event", "mission-1");
            done.SetProfile(new UserProfileTO { Events = new[] { new EventEntryTO { ActiveEvent = "spring-event", CompletedMissions = new[] { "mission-1" } } } });
            var completed = new CompleteEventMissionRpcCommand();
            completed.Load(ProtoItem.FromBytes<PersistedCompleteEventMission>(done.Save().ToBytes()));
            Run(completed);

            Assert.Equal(new[] { "gameservice StartEventMission", "gameservice CompleteEventMission" }, server.Received.Where(r => r.Contains("EventMission")));
            UserProfileTO kept = ProtoItem.FromBytes<UserProfileTO>(server.Accounts.Single().profile);
            Assert.Equal(new[] { "mission-1" }, kept.Events[0].CompletedMissions);
        }

        class HandlerDouble : IRpcServicesHandler
        {
            public string AppVersion { get { return "1.0"; } }
            public void OnNetworkConnected() { }
            public void OnNetworkDisconnected() { }
            public void OnNetworkError(NetworkErrorType errorType) { }
            public void PopulateClientServerHeader(ClientServerMessageHeader header) { }
            public void ReceivedUnhandledError(RpcError error) { throw new InvalidOperationException(error.message); }
            public bool ReceiveServerClientHeader(ServerClientMessageHeader header) { return header.status == GatewayStatus.GW_OK; }
        }

        class UserServiceDouble : AbstractUserService
        {
            protected override bool ReceivedResponseHeader(BaseResp header) { return header.status == ReqRepStatus.OK; }
        }

        class GameServiceDouble : AbstractRpcService<ResponseHeader, ResponseHeader, ResponseHeader, ResponseHeader>
        {
            public override string ServiceName { get { return "gameservice"; } }
            protected override void PopulateBatchRequestHeader(ResponseHeader header) { }
            protected override bool ReceivedBatchResponseHeader(ResponseHeader header) { return true; }
            protected override bool ReceivedResponseHeader(ResponseHeader header) { return true; }
        }
    }
}
