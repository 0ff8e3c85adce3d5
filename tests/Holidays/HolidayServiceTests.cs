/*
 * Runs the holiday commands from a freshly logged-in client against the local game server and
 * checks what they return. Each test gets its own server, client services and holiday config, and
 * shares a static engine loop that the constructor and Dispose both reset. The helpers build on
 * each other in a fixed order. LoginNewPlayer connects once and then logs in, Run sends a game
 * command and waits for its answer, and WaitUntil sleeps past a group's end time. RunUntil is the
 * polling loop under both LoginNewPlayer and Run.
 */
using System;
using System.Diagnostics;
using System.Threading;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using TorviNex.NetLib.Utils;
using Pangolin.Server;
using UnityEngine;
using Pangolin.Tests.Support;
using Xunit;

namespace Pangolin.Tests.Holidays
{
    // The holiday commands over the client's RpcServices, against the game-server stand-in on loopback: a holiday's
    // groups timed from its config, ranked by the scores the players sent, paid out once.
    public class HolidayServiceTests : IDisposable
    {
        /// <summary>
        /// Started on port 0. The port it actually listens on is read back from server.Port for the
        /// client's network config.
        /// </summary>
        readonly GameServer server = GameServer.Start(0);
        readonly RpcServices services;
        readonly OtherPlayer.UserService users = new OtherPlayer.UserService();
        readonly OtherPlayer.GameService game = new OtherPlayer.GameService();
        readonly HolidayConfig holiday;

        public HolidayServiceTests()
        {
            EngineLoop.Reset();
            // With retryCount 0 and 2000 ms timeouts, a call that gets no answer fails after about
            // two seconds, inside RunUntil's five-second default, so the test's assert reports the
            // failure rather than the loop hanging.
            services = RpcServices.Create(new RpcServicesConfig
            {
                AutoPauseResume = false,
                NetConfig = new NetworkConfiguration { host = "127.0.0.1", port = server.Port, useSsl = false, retryCount = 0, connectionTimeout = 2000, responseTimeout = 2000 },
            }, new OtherPlayer.Handler());
            // LoginNewPlayer executes its commands on users and Run executes on game, so both must
            // be registered before either helper is called.
            services.Register(users);
            services.Register(game);

            // Registration has been open an hour; a group runs for a second, in pairs.
            holiday = new HolidayConfig
            {
                id = "spring", showDate = DateTime.UtcNow.AddHours(-1),
                timings = new HolidayTimings { registrationDuration = TimeSpan.FromHours(2), leaderboardDuration = TimeSpan.FromSeconds(1) },
                mechanics = new HolidayMechanics { groupSize = 2 },
            };
            // The server looks up the holiday by the same id and timings that the client commands
            // are built with.
            server.Leaderboards.Config = new GameConfig { holidays = new[] { holiday } };
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            server.Dispose();
        }

        /// <summary>
        /// Polls by stepping the engine loop with a 2 ms sleep until the condition holds or the
        /// time runs out. It checks the condition once more at the end, so one that turns true on
        /// the last step still counts.
        /// </summary>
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

        /// <summary>
        /// Connects only on the first call. Every call logs in again, and the game commands that
        /// follow run for whoever logged in last, as the first test relies on when it registers two
        /// players in turn.
        /// </summary>
        string LoginNewPlayer()
        {
            if (!services.Connected)
            {
                services.Connect();
                Assert.True(RunUntil(() => services.Connected));
            }
            var login = new AllInOneLoginCommand { LoginBy = LoginBy.CINTA };
            users.ExecuteCoroutine(login);
            // Leaving New means only that the login finished, not that it succeeded. A failed
            // login surfaces when AuthTicket is read.
            Assert.True(RunUntil(() => login.CallStatus.Status != NetworkCallStatus.New));
            return login.AuthTicket.Clide;
        }

        /// <summary>
        /// Checking HasReceived makes a timed-out or unanswered command fail here instead of in a
        /// later assert on empty results.
        /// </summary>
        T Run<T>(T command) where T : IRpcCommand
        {
            game.Execute(command);
            Assert.True(RunUntil(() => command.CallStatus.Status != NetworkCallStatus.New));
            Assert.True(command.HasReceived);
            return command;
        }

        /// <summary>
        /// Adds a 50 ms margin past the target. For example, an end time 0.8 s ahead gives a 0.85 s
        /// sleep, and a time already past gives no sleep at all.
        /// </summary>
        static void WaitUntil(DateTime utc)
        {
            TimeSpan left = utc - DateTime.UtcNow;
            if (left > TimeSpan.Zero)
                Thread.Sleep(left + TimeSpan.FromMilliseconds(50));
        }

        /// <summary>
        /// The HolidayScore stat is the score the server ranks by. The name just makes each profile
        /// distinct, such as "P40".
        /// </summary>
        static UserProfileTO ProfileScoring(long score, UserHolidayModel holidayModel = null)
        {
            return new UserProfileTO { Name = "P" + score, Stats = new[] { new StatEntryTO { Stat = StatType.HolidayScore, Amount = score } }, holidayModel = holidayModel };
        }

        [Fact]
        public void EntrantsShareAGroupRankedByTheirScoresAndEachClaimIsTakenOnce()
        {
            // The first player's identity isn't needed, because only the second player's clide is
            // checked against the top entry.
            LoginNewPlayer();
            var first = Run(new StartHolidayCommand(holiday, ProfileScoring(40)));
            string second = LoginNewPlayer();
            var registered = Run(new StartHolidayCommand(holiday, ProfileScoring(90)));

            // With groupSize 2, the second registration fills the first player's group, so both
            // players share one group id and one end time.
            Assert.Equal(first.LeaderboardGroupId, registered.LeaderboardGroupId);
            Assert.Equal(first.LeaderboardEndTime, registered.LeaderboardEndTime);
            // The group runs for one second (leaderboardDuration), so its end time must fall
            // between now and one second ahead.
            Assert.InRange((registered.LeaderboardEndTime.Value - DateTime.UtcNow).TotalSeconds, 0, 1);

            var board = Run(new GetHolidayLeaderboardCommand(registered.LeaderboardGroupId));
            // No follow-up page means these two entries are the whole board.
            Assert.False(board.HasFollowUp);
            Assert.Equal(second, board.Entries[0].Clide);
            // Sorted from the highest score down, so the 90 sent by the second player ranks above
            // the first player's 40.
            Assert.Equal(new[] { 90L, 40L }, Array.ConvertAll(board.Entries, e => e.Score));

            // Not final while the group runs; then the second player finished first.
            var early = Run(new GetFinalHolidayLeaderboardPositionCommand(registered.LeaderboardGroupId));
            Assert.Equal(FinalHolidayLeaderboardPositionResult.Unknown, early.FetchResult);
            WaitUntil(registered.LeaderboardEndTime.Value);
            var final = Run(new GetFinalHolidayLeaderboardPositionCommand(registered.LeaderboardGroupId));
            // The position is final only after the end time has passed: rank 1 with 90, since the
            // second player is the one asking.
            Assert.Equal((FinalHolidayLeaderboardPositionResult.Success, 1, 90L), (final.FetchResult, final.FinalPosition, final.FinalScore));

            // A claim is accepted only with a profile that already marks this holiday's group as
            // claimed; the next test shows the refusal when it doesn't.
            var claimed = new UserHolidayModel { holidayId = holiday.id, leaderboardGroupId = registered.LeaderboardGroupId, rewardClaimed = true };
            var claim = Run(new ClaimHolidayRewardCommand(registered.LeaderboardGroupId, ProfileScoring(90, claimed), new RewardTemplate[0]));
            var again = Run(new ClaimHolidayRewardCommand(registered.LeaderboardGroupId, ProfileScoring(90, claimed), new RewardTemplate[0]));
            var after = Run(new GetFinalHolidayLeaderboardPositionCommand(registered.LeaderboardGroupId));

            // The same claim sent twice succeeds only the first time.
            Assert.Equal((ClaimHolidayRewardResult.Success, ClaimHolidayRewardResult.AlreadyClaimed), (claim.Result, again.Result));
            // Once the reward is claimed, asking for the final position reports it as already
            // applied rather than as a position.
            Assert.Equal(FinalHolidayLeaderboardPositionResult.AlreadyApplied, after.FetchResult);
        }

        [Fact]
        public void AClaimWhoseProfileDoesNotMarkTheGroupClaimedIsRefused()
        {
            LoginNewPlayer();
            var registered = Run(new StartHolidayCommand(holiday, ProfileScoring(10)));
            WaitUntil(registered.LeaderboardEndTime.Value);

            // Unlike the first test's profile, this one has no holidayId and leaves rewardClaimed
            // false.
            var unmarked = new UserHolidayModel { leaderboardGroupId = registered.LeaderboardGroupId };
            var claim = Run(new ClaimHolidayRewardCommand(registered.LeaderboardGroupId, ProfileScoring(10, unmarked), new RewardTemplate[0]));

            Assert.Equal(ClaimHolidayRewardResult.MismatchedProfile, claim.Result);
        }

        [Fact]
        public void NoGroupIsGivenOnceRegistrationHasClosed()
        {
            // The show date is an hour back, so a 30-minute registration window closed half an
            // hour ago. With the default 2 hours it would stay open for another hour.
            holiday.timings.registrationDuration = TimeSpan.FromMinutes(30);
            LoginNewPlayer();

            var late = Run(new StartHolidayCommand(holiday, ProfileScoring(10)));

            Assert.True(string.IsNullOrEmpty(late.LeaderboardGroupId));
            Assert.Null(late.LeaderboardEndTime);
        }
    }
}
