// Stand-in for the game server's leaderboards, holidays and live events (see GameServer). Players are ranked by the
// scores in the profiles they sent: their best score on the global leaderboard and in their league tier's room, a
// holiday's leaderboard stat in its groups (taken while the group runs). Holiday entrants are put in groups of the
// holiday's group size, timed from the holiday's config (a group runs for the leaderboard duration, from the end of
// the open registration or from when it is formed after); final positions are given once a group ends, and each
// member's reward claim is taken once. Not the real service: no persistence, no bots, groups fill in order.
using System;
using System.Collections.Generic;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using valvivex;

namespace Pangolin.Server
{
    public class Leaderboards
    {
        public const int PageSize = 50;

        class Group
        {
            public string id;
            public HolidayConfig holiday;
            public DateTime end;
            public readonly List<Member> members = new List<Member>();
        }

        class Member
        {
            public string clide;
            public long score;
            public bool claimed;
        }

        /// <summary>The config the holidays are read from (unset: the baked config the client ships, read once).</summary>
        public GameConfig Config;

        readonly GameServer server;
        readonly List<Group> groups = new List<Group>();

        public Leaderboards(GameServer server)
        {
            this.server = server;
            On<StartHolidayReq>(RpcType.START_HOLIDAY, StartHoliday);
            On<GetHolidayLeaderboardReq>(RpcType.GET_HOLIDAY_LEADERBOARD, HolidayLeaderboard);
            On<GetFinalHolidayLeaderboardPositionReq>(RpcType.GET_FINAL_HOLIDAY_LEADERBOARD_POSITION, FinalPosition);
            On<ClaimHolidayRewardReq>(RpcType.CLAIM_HOLIDAY_REWARD, Claim);
            On<GetLeaderboardReq>(RpcType.GetLeaderboard, GlobalLeaderboard);
            On<UpdateLeagueRoomReq>(RpcType.UpdateLeagueRoom, LeagueRoom);
            On<GetPlayerInfoReq>(RpcType.GET_PLAYER_INFO, (request, account) => new GetPlayerInfoResp { PlayerInfos = Array.ConvertAll(request.Clides, PlayerInfo) });
            On<CompleteEventMissionReq>(RpcType.CompleteEventMission, (request, account) => { Keep(account, request.userProfile); return new CompleteEventMissionResp(); });
        }

        // Answers that rpc type with the request read as TRequest, for the account that sent it.
        void On<TRequest>(RpcType type, Func<TRequest, GameServer.Account, ProtoItem> answer) where TRequest : ProtoItem
        {
            lock (server.Handlers)
                server.Handlers[(int)type] = (request, account) =>
                {
                    lock (groups)
                        return answer(ProtoItem.FromBytes<TRequest>(request.body), account).ToBytes();
                };
        }

        StartHolidayResp StartHoliday(StartHolidayReq request, GameServer.Account account)
        {
            HolidayConfig holiday = GetConfig().GetHolidayById(request.holidayId);
            DateTime now = DateTime.UtcNow;
            if (holiday == null || now < holiday.GetHolidayStartFor(account.clide) || now >= holiday.GetHolidayRegistrationEnd())
                return new StartHolidayResp();

            Keep(account, request.userProfile);
            Group group = groups.Find(g => g.holiday.id == holiday.id && g.members.Exists(m => m.clide == account.clide));
            if (group == null)
            {
                group = groups.FindLast(g => g.holiday.id == holiday.id && now < g.end && g.members.Count < Math.Max(1, holiday.mechanics.groupSize));
                if (group == null)
                {
                    DateTime start = now > holiday.GetHolidayRegistrationOpenEnd() ? now : holiday.GetHolidayRegistrationOpenEnd();
                    group = new Group { id = holiday.id + "-" + (groups.Count + 1), holiday = holiday, end = start + holiday.timings.leaderboardDuration };
                    groups.Add(group);
                }
                group.members.Add(new Member { clide = account.clide });
            }
            return new StartHolidayResp { leaderboardGroupId = group.id, leaderboardGroupEndTime = group.end };
        }

        GetHolidayLeaderboardResp HolidayLeaderboard(GetHolidayLeaderboardReq request, GameServer.Account account)
        {
            List<Member> ranked = Ranked(Find(request.leaderboardGroupId));
            int offset = string.IsNullOrEmpty(request.pageToken) ? 0 : int.Parse(request.pageToken);
            var players = new List<LeagueRoomEntryTO>();
            for (int i = offset; i < ranked.Count && i < offset + PageSize; i++)
                players.Add(new LeagueRoomEntryTO { Clide = ranked[i].clide, Score = ranked[i].score, PlayerInfo = request.includePlayerInfo ? PlayerInfo(ranked[i].clide) : null });
            return new GetHolidayLeaderboardResp
            {
                players = players.ToArray(),
                nextPageToken = offset + PageSize < ranked.Count ? (offset + PageSize).ToString() : string.Empty,
            };
        }

        GetFinalHolidayLeaderboardPositionResp FinalPosition(GetFinalHolidayLeaderboardPositionReq request, GameServer.Account account)
        {
            Group group = Find(request.leaderboardGroupId);
            List<Member> ranked = Ranked(group);
            int index = ranked.FindIndex(m => m.clide == account.clide);
            if (index < 0 || DateTime.UtcNow < group.end)
                return new GetFinalHolidayLeaderboardPositionResp();
            if (ranked[index].claimed)
                return new GetFinalHolidayLeaderboardPositionResp { result = FinalHolidayLeaderboardPositionResult.AlreadyApplied };
            return new GetFinalHolidayLeaderboardPositionResp
            {
                result = FinalHolidayLeaderboardPositionResult.Success, finalPosition = index + 1, finalScore = ranked[index].score,
            };
        }

        // Taken once per member, with the profile that has the rewards applied and the claim marked in its holiday.
        ClaimHolidayRewardResp Claim(ClaimHolidayRewardReq request, GameServer.Account account)
        {
            Group group = Find(request.leaderboardGroupId);
            Member member = group.members.Find(m => m.clide == account.clide);
            if (member != null && member.claimed)
                return new ClaimHolidayRewardResp { result = ClaimHolidayRewardResult.AlreadyClaimed };

            UserHolidayModel holiday = request.userProfile != null ? request.userProfile.holidayModel : null;
            if (member == null || DateTime.UtcNow < group.end || holiday == null || holiday.leaderboardGroupId != group.id || !holiday.rewardClaimed)
                return new ClaimHolidayRewardResp { result = ClaimHolidayRewardResult.MismatchedProfile };

            member.claimed = true;
            Keep(account, request.userProfile);
            return new ClaimHolidayRewardResp { result = ClaimHolidayRewardResult.Success };
        }

        GetLeaderboardResp GlobalLeaderboard(GetLeaderboardReq request, GameServer.Account account)
        {
            List<LeagueRoomEntryTO> ranked = RankByBestScore(profile => true);
            int mine = ranked.FindIndex(e => e.Clide == account.clide);
            var players = new List<LeagueRoomEntryTO>();
            for (int i = Math.Max(0, request.offset); i < ranked.Count && i < request.offset + request.count; i++)
                players.Add(ranked[i]);
            return new GetLeaderboardResp { Players = players.ToArray(), MyPosition = request.includeMyPosition && mine >= 0 ? mine + 1 : -1 };
        }

        // The room of the sender's league tier, with the profile they sent.
        UpdateLeagueRoomResp LeagueRoom(UpdateLeagueRoomReq request, GameServer.Account account)
        {
            Keep(account, request.profile);
            UserProfileTO mine = Profile(account);
            int tier = mine != null ? mine.LeagueTier : 1;
            return new UpdateLeagueRoomResp
            {
                leagueRoom = new LeagueRoomTO { id = request.tierId, Entries = RankByBestScore(profile => profile.LeagueTier == tier).ToArray() },
            };
        }

        List<LeagueRoomEntryTO> RankByBestScore(Predicate<UserProfileTO> include)
        {
            var ranked = new List<LeagueRoomEntryTO>();
            foreach (GameServer.Account account in server.Accounts)
            {
                UserProfileTO profile = Profile(account);
                if (profile != null && include(profile))
                    ranked.Add(new LeagueRoomEntryTO { Clide = account.clide, Score = Stat(profile, StatType.HighScore), PlayerInfo = PlayerInfo(account.clide) });
            }
            ranked.Sort((a, b) => b.Score != a.Score ? b.Score.CompareTo(a.Score) : string.CompareOrdinal(a.Clide, b.Clide));
            return ranked;
        }

        // The group's members, best first, their scores taken from their profiles while the group runs.
        List<Member> Ranked(Group group)
        {
            if (DateTime.UtcNow < group.end)
                foreach (Member member in group.members)
                    member.score = Stat(Profile(Account(member.clide)), group.holiday.mechanics.leaderboardStat);

            var ranked = new List<Member>(group.members);
            ranked.Sort((a, b) => b.score != a.score ? b.score.CompareTo(a.score) : string.CompareOrdinal(a.clide, b.clide));
            return ranked;
        }

        Group Find(string id)
        {
            Group group = groups.Find(g => g.id == id);
            if (group == null)
                throw new InvalidOperationException("no leaderboard group " + id);
            return group;
        }

        GameServer.Account Account(string clide)
        {
            foreach (GameServer.Account account in server.Accounts)
                if (account.clide == clide)
                    return account;
            return null;
        }

        static void Keep(GameServer.Account account, UserProfileTO profile)
        {
            if (profile != null)
                account.profile = profile.ToBytes();
        }

        static UserProfileTO Profile(GameServer.Account account)
        {
            return account != null && account.profile != null ? ProtoItem.FromBytes<UserProfileTO>(account.profile) : null;
        }

        static long Stat(UserProfileTO profile, StatType stat)
        {
            if (profile != null)
                foreach (StatEntryTO entry in profile.Stats)
                    if (entry.Stat == stat)
                        return entry.Amount;
            return 0;
        }

        LeagueRoomPlayerInfoTO PlayerInfo(string clide)
        {
            UserProfileTO profile = Profile(Account(clide));
            if (profile == null)
                return new LeagueRoomPlayerInfoTO();

            int level = 1;
            foreach (Resource resource in profile.Resources)
                if (resource.type == ResourceType.Level)
                    level = Math.Max(1, resource.amount);
            return new LeagueRoomPlayerInfoTO { Name = profile.Name, ProfileImage = profile.ProfileImage, Level = level, SanitisedName = profile.SanitisedName };
        }

        GameConfig GetConfig()
        {
            if (Config == null)
            {
                var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("config/GameConfig");
                Config = asset != null ? ProtoItem.FromBytes<GameConfig>(asset.bytes) : new GameConfig();
            }
            return Config;
        }
    }
}
