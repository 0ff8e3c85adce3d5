// Stand-in for the game server's alliance service (see GameServer): the alliances players create, their members and
// the requests to join them, kept in memory and answered from what the clients sent. A refused request (no such
// alliance, member or request) answers an RpcError. Not the real service: no limits, no roles enforced, no paging.
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.alliances.rpc;
using pelvotro.pangolin.commands;
using valvivex;

namespace Pangolin.Server
{
    public class Alliances
    {
        class Held
        {
            public AllianceTO alliance;
            public readonly List<AllianceMemberTO> members = new List<AllianceMemberTO>();
            public readonly List<AllianceMemberTO> requests = new List<AllianceMemberTO>();
        }

        readonly List<Held> alliances = new List<Held>();

        public Alliances(GameServer server)
        {
            On<CreateAllianceRequest>(server, RpcType.CreateAlliance, Create);
            On<SearchAlliancesRequest>(server, RpcType.SearchAlliances, (request, clide) => new SearchAlliancesResponse { alliances = Search(request.searchTerm, request.offset, request.count, null) });
            On<GetAllianceRecommendationsRequest>(server, RpcType.GetAllianceRecommendations, (request, clide) => new GetAllianceRecommendationsResponse { alliances = Search(string.Empty, 0, 0, clide) });
            On<GetAllianceRequest>(server, RpcType.GetAlliance, (request, clide) => new GetAllianceResponse { alliance = ToTO(Find(request.allianceId)) });
            On<GetAllianceMembersRequest>(server, RpcType.GetAllianceMembers, (request, clide) => new GetAllianceMembersResponse { members = Find(request.allianceId).members.ToArray() });
            On<GetAllianceMembershipRequest>(server, RpcType.GetAllianceMembership, (request, clide) => new GetAllianceMembershipResponse { member = MemberOf(clide) });
            On<JoinAllianceRequest>(server, RpcType.JoinAllianceRequest, Join);
            On<LeaveAllianceRequest>(server, RpcType.LeaveAlliance, (request, clide) => { Leave(Find(request.allianceId), clide); return new LeaveAllianceResponse(); });
            On<CancelJoinAllianceRequest>(server, RpcType.CancelJoinAllianceRequest, (request, clide) => { Take(Find(request.allianceId).requests, clide); return new CancelJoinAllianceResponse(); });
            On<AcceptJoinAllianceRequest>(server, RpcType.AcceptJoinAllianceRequest, Accept);
            On<RejectJoinAllianceRequest>(server, RpcType.RejectJoinAllianceRequest, (request, clide) => { Take(Find(request.allianceId).requests, request.clide); return new RejectJoinAllianceResponse { result = RejectJoinAllianceResult.REJECTED }; });
            On<GetAllianceMembershipRequestsRequest>(server, RpcType.GetAllianceMembershipRequests, (request, clide) => new GetAllianceMembershipRequestsResponse { requests = Find(request.allianceId).requests.ToArray() });
            On<UpdateAllianceNameRequest>(server, RpcType.UpdateAllianceName, (request, clide) => { Find(request.allianceId).alliance.data.name = request.name; return new UpdateAllianceNameResponse(); });
            On<UpdateAllianceDescriptionRequest>(server, RpcType.UpdateAllianceDescription, (request, clide) => { Find(request.allianceId).alliance.data.description = request.description; return new UpdateAllianceDescriptionResponse(); });
            On<UpdateAllianceCustomDataRequest>(server, RpcType.UpdateAllianceCustomData, (request, clide) => { Find(request.allianceId).alliance.data.customData = request.customData; return new UpdateAllianceCustomDataResponse(); });
            On<KickAllianceMemberRequest>(server, RpcType.KickAllianceMember, (request, clide) => { Leave(Find(request.allianceId), request.clide); return new KickAllianceMemberResponse(); });
            // The sync also tells a player the alliance they are in and the one they asked to join (SyncResp 6 and 7).
            var sync = server.Handlers[(int)RpcType.Sync];
            server.Handlers[(int)RpcType.Sync] = (request, account) =>
            {
                lock (alliances)
                    return sync(request, account).Concat(new SyncResp { alliance = HeldWith(account.clide, held => held.members), requestedAlliance = HeldWith(account.clide, held => held.requests) }.ToBytes()).ToArray();
            };
        }

        AllianceTO HeldWith(string clide, Func<Held, List<AllianceMemberTO>> list)
        {
            Held found = alliances.Find(held => Find(list(held), clide) != null);
            return found != null ? ToTO(found) : null;
        }

        // Answers that rpc type with the request read as TRequest, for the player who sent it.
        void On<TRequest>(GameServer server, RpcType type, Func<TRequest, string, ProtoItem> answer) where TRequest : ProtoItem
        {
            lock (server.Handlers)
                server.Handlers[(int)type] = (request, account) =>
                {
                    lock (alliances)
                        return answer(ProtoItem.FromBytes<TRequest>(request.body), account.clide).ToBytes();
                };
        }

        CreateAllianceResponse Create(CreateAllianceRequest request, string clide)
        {
            if (MemberOf(clide) != null)
                throw new InvalidOperationException("already in an alliance");
            var held = new Held { alliance = new AllianceTO { id = Guid.NewGuid().ToString("N"), type = request.type, data = request.info ?? new AllianceDataTO() } };
            string name = request.player != null ? request.player.name : string.Empty;
            held.members.Add(new AllianceMemberTO { allianceId = held.alliance.id, role = AllianceRole.Leader, data = new AllianceMemberDataTO { clide = clide, name = name } });
            WithdrawRequests(clide);
            alliances.Add(held);
            return new CreateAllianceResponse { alliance = ToTO(held) };
        }

        JoinAllianceResponse Join(JoinAllianceRequest request, string clide)
        {
            Held held = Find(request.allianceId);
            if (MemberOf(clide) != null)
                return new JoinAllianceResponse { result = JoinAllianceResult.FAILED };
            WithdrawRequests(clide);
            var member = new AllianceMemberTO { allianceId = held.alliance.id, role = AllianceRole.Member, data = request.member != null ? request.member.data : null };
            member.data = member.data ?? new AllianceMemberDataTO();
            member.data.clide = clide;
            if (held.alliance.type == AllianceType.Closed)
            {
                held.requests.Add(member);
                return new JoinAllianceResponse { result = JoinAllianceResult.REQUESTED_TO_JOIN };
            }
            held.members.Add(member);
            return new JoinAllianceResponse { result = JoinAllianceResult.JOINED };
        }

        AcceptJoinAllianceResponse Accept(AcceptJoinAllianceRequest request, string clide)
        {
            Held held = Find(request.allianceId);
            AllianceMemberTO joining = Take(held.requests, request.clide);
            if (MemberOf(request.clide) != null)
                throw new InvalidOperationException("already in an alliance");
            held.members.Add(joining);
            return new AcceptJoinAllianceResponse { result = AcceptJoinAllianceResult.ACCEPTED };
        }

        void Leave(Held held, string clide)
        {
            Take(held.members, clide);
            if (held.members.Count == 0)
                alliances.Remove(held);
        }

        AllianceTO[] Search(string term, int offset, int count, string notOf)
        {
            var found = new List<AllianceTO>();
            foreach (Held held in alliances)
                if (held.alliance.data.name.IndexOf(term ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0 && (notOf == null || Find(held.members, notOf) == null))
                    found.Add(ToTO(held));
            offset = Math.Min(offset, found.Count);
            return found.GetRange(offset, count > 0 ? Math.Min(count, found.Count - offset) : found.Count - offset).ToArray();
        }

        Held Find(string allianceId)
        {
            foreach (Held held in alliances)
                if (held.alliance.id == allianceId)
                    return held;
            throw new InvalidOperationException("no such alliance");
        }

        AllianceMemberTO MemberOf(string clide)
        {
            foreach (Held held in alliances)
                if (Find(held.members, clide) != null)
                    return Find(held.members, clide);
            return null;
        }

        void WithdrawRequests(string clide)
        {
            foreach (Held held in alliances)
                held.requests.RemoveAll(request => request.data.clide == clide);
        }

        static AllianceMemberTO Find(List<AllianceMemberTO> list, string clide)
        {
            return list.Find(member => member.data.clide == clide);
        }

        static AllianceMemberTO Take(List<AllianceMemberTO> list, string clide)
        {
            AllianceMemberTO found = Find(list, clide);
            if (found == null)
                throw new InvalidOperationException("no such member or request");
            list.Remove(found);
            return found;
        }

        static AllianceTO ToTO(Held held)
        {
            return new AllianceTO { id = held.alliance.id, type = held.alliance.type, data = held.alliance.data, memberCount = held.members.Count };
        }
    }
}
