/*
 * Client model of one alliance built from transfer objects. PopulateFromTO (and Load, which calls
 * it) sets only the id, type, data and member count; the member list and the membership requests
 * are filled separately by LoadMembers and LoadMembershipRequests, each replacing its list.
 * PopulateToTO writes back the same four fields and leaves members and requests out.
 */
using System.Collections.Generic;
using pelvotro.alliances;
using pelvotro.alliances.model;

namespace pelvotro.pangolin.model
{
    public class Alliance : IAlliance
    {
        /// <summary>
        /// Filled only by LoadMembershipRequests and handed out through GetMembershipRequests.
        /// </summary>
        private readonly List<AllianceMembershipRequest> membershipRequests = new List<AllianceMembershipRequest>();
        /// <summary>
        /// Comes from the transfer object until LoadMembers sets it to the loaded list's length;
        /// AddMember leaves it unchanged, so it can differ from Members.Count.
        /// </summary>
        private int memberCount;

        public Alliance()
        {
            // Data and Members start non-null so CustomData and GetMembers work before any load.
            Data = new AllianceDataTO();
            Members = new List<AllianceMember>();
        }

        public string Id { get; private set; }

        public AllianceDataTO Data { get; set; }

        public AllianceDataTO Info
        {
            get { return Data; }
        }

        public AllianceType Type { get; set; }

        public PangolinAllianceDataTO CustomData
        {
            // The as-cast gives null when the custom data is missing or of another type.
            get { return Data.customData as PangolinAllianceDataTO; }
        }

        public List<AllianceMember> Members { get; private set; }

        public int MemberCount
        {
            get { return memberCount; }
        }

        public string MembershipRequestsNextPageToken { get; private set; }

        public void Load(AllianceTO to)
        {
            PopulateFromTO(to);
        }

        public void PopulateFromTO(AllianceTO to)
        {
            Id = to.id;
            Type = to.type;
            // A null data block is replaced with an empty one, so Data is never null after a load.
            Data = to.data ?? new AllianceDataTO();
            memberCount = to.memberCount;
        }

        public AllianceTO PopulateToTO()
        {
            return new AllianceTO()
            {
                id = Id,
                type = Type,
                data = Data,
                memberCount = memberCount
            };
        }

        public void AddMember(IAllianceMember member)
        {
            // The cast throws InvalidCastException for any IAllianceMember that is not an
            // AllianceMember; the member is also given this alliance's Id.
            AllianceMember allianceMember = (AllianceMember)member;
            allianceMember.AllianceId = Id;
            allianceMember.BaseAlliance = this;
            Members.Add(allianceMember);
        }

        public IEnumerable<IAllianceMember> GetMembers()
        {
            return Members;
        }

        public void LoadMembers(AllianceMemberTO[] members)
        {
            Members.Clear();
            foreach (AllianceMemberTO to in members)
            {
                AllianceMember member = new AllianceMember();
                member.PopulateFromTO(to);
                // Unlike AddMember, AllianceId is left as the transfer object gave it; only the
                // back link is set here.
                member.BaseAlliance = this;
                Members.Add(member);
            }
            memberCount = Members.Count;
        }

        public IEnumerable<IAllianceMembershipRequest> GetMembershipRequests()
        {
            return membershipRequests;
        }

        /// <summary>
        /// The list is replaced, not appended to, and the page token is stored as given, null
        /// included.
        /// </summary>
        public void LoadMembershipRequests(AllianceMemberTO[] requests, string nextPageToken)
        {
            membershipRequests.Clear();
            foreach (AllianceMemberTO to in requests)
            {
                AllianceMembershipRequest request = new AllianceMembershipRequest();
                request.PopulateFromTO(to);
                membershipRequests.Add(request);
            }
            MembershipRequestsNextPageToken = nextPageToken;
        }
    }
}
