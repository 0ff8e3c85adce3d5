/*
 * Builds the member rows for an alliance inside a container. SetupAlliance draws the rows right
 * away from the alliance's cached Members, then requests a fresh list and redraws through the same
 * handler when the reply arrives. Each draw finds the player by ServerClide, which enables edit
 * buttons on the other rows if the player is Leader. It then sorts by highscore from high to low,
 * replaces the old rows and overlays the player's own row with local profile data. A successful
 * kick raises AllianceUpdated.
 */
using UnityEngine;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using System.Collections.Generic;
using System;
using System.Linq;

namespace pelvotro.pangolin.ui.alliance
{
    public class AllianceMembers : MonoBehaviour, IAllianceComponent {
        [SerializeField]
        private AllianceMemberInfo memberInfoPrefab = default(AllianceMemberInfo);
        
        [SerializeField]
        private RectTransform membersContainer = default(RectTransform);
        
        
        public void LoadMyCurrentAllianceMembers()
        {
            Alliance alliance = App.Instance.Profile.Alliance.MyAlliance;
            // Without an alliance, existing rows are left as they are.
            if(alliance != default(Alliance))
            {
                this.SetupAlliance(alliance);
            }
        }
        
        public void SetupAlliance(Alliance alliance)
        {
            // Only AllianceMember entries from the cached list are drawn.
            this.HandleGotMembers(alliance.Members.OfType<AllianceMember>().ToList());
            App.Instance.Profile.Alliance.StartGetAllianceMembers(alliance, this.HandleGotMembers, this.HandleGetMembersError);
        }
        
        private void HandleGotMembers(IList<AllianceMember> members)
        {
            AllianceMember me = null;
            for (int i = 0; i < members.Count; i++)
            {
                // The loop does not stop at the first match, so with duplicate ids the last one
                // decides the role check.
                if (members[i].Clide == App.Instance.Profile.ServerClide)
                {
                    me = members[i];
                }
            }
            var showEditButton = me != null && me.Role == AllianceRole.Leader;
            // OrderBy is stable and ascending, and Reverse then puts the highest score first. Ties
            // end up reversed: scores [100, A:300, B:300] become [B:300, A:300, 100].
            members = (from member in members
                orderby member.CustomData.highscore
                select member).Reverse().ToArray<AllianceMember>();

            // Old rows are destroyed so that the cached draw and the later server draw do not
            // stack up.
            GameObjectUtils.DestroyChildren(membersContainer, false);
            for (int i = 0; i < members.Count; i++)
            {
                var member = members[i];
                var membership = App.Instance.RootUI.AddPrefabToLayer<AllianceMemberInfo>(this.memberInfoPrefab, membersContainer);
                // if my is, overwrite with latest data
                if (App.Instance.Profile.ServerClide == member.Clide)
                {
                    // This overlay runs after sorting, so the player's position still comes from
                    // the list's highscore, not from the local stat written here.
                    member.Name = App.Instance.Profile.Name;
                    member.CustomData.avatar = App.Instance.Profile.ProfileImage;
                    member.CustomData.highscore = App.Instance.Profile.Stats.Get(StatType.HighScore, StatScopeType.Global);
                    member.CustomData.level = (int)App.Instance.Profile.Stats.Get(StatType.Level, StatScopeType.Global);
                }
                // Rank is the 1-based position after sorting, and the player's own row gets the
                // highlight background.
                membership.Setup(member, i + 1, App.Instance.Profile.ServerClide == member.Clide);
                // A leader gets edit buttons on every row except their own.
                membership.SetEdit(showEditButton && App.Instance.Profile.ServerClide != member.Clide);
                membership.OnRemoveMember += this.OnRemoveMember;
            }
        }
        
        private void OnRemoveMember(AllianceMember obj)
        {
            this.AllianceUpdated();
        }
        
        private bool HandleGetMembersError(int errorCode, string errorMessage)
        {
            var btn0 = new BasicDialog.Button();
            btn0.IsClose = true;
            btn0.Text = Lang.Tran("button-ok", default(string));
            // Fills the ErrorCode placeholder using invariant culture. The rows from the last
            // successful draw stay visible.
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-members-error", "ErrorCode", errorCode.ToString(System.Globalization.CultureInfo.InvariantCulture), "There was a problem getting crew list ([ErrorCode]), please try again later"), true, new BasicDialog.Button[] {
            btn0}));
            return true;
        }
        
        /// <summary>
        /// InAllianceDialog subscribes to this event in its Awake, and uses it to refresh the
        /// alliance after a kick.
        /// </summary>
        public event Action AllianceUpdated;
    }
}
