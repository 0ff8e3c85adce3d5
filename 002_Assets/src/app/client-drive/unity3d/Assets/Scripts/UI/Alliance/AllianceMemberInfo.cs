/*
 * A single row in an alliance list. Setup fills it either from an existing member or from a
 * pending join request, and each Setup sets one of Membership or MembershipRequest and nulls the
 * other. The row shows a name, position number, avatar and highscore. Accept and reject buttons
 * call the server with MembershipRequest, then play an animation and invoke the row's callbacks.
 * Kicking goes through a confirmation dialog and a server call, then invokes OnRemoveMember and
 * destroys the row. Promote only invokes OnPromoteMember.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.alliances;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using System;
using System.Collections.Generic;

namespace pelvotro.pangolin.ui.alliance
{
    public class AllianceMemberInfo : MonoBehaviour {
        [SerializeField]
        private UnityEngine.UI.Text nameText = default(UnityEngine.UI.Text);
        
        [SerializeField]
        private UnityEngine.UI.Text roleText = default(UnityEngine.UI.Text);
        
        [SerializeField]
        private Text rankText = default(Text);
        
        [SerializeField]
        private Image avatarImage = default(Image);
        
        [SerializeField]
        private Text reputationText = default(Text);
        
        [SerializeField]
        private Image currentUserBackground = default(Image);
        
        [SerializeField]
        private RectTransform editButton = default(RectTransform);
        
        [SerializeField]
        private RectTransform editMenu = default(RectTransform);
        
        [SerializeField]
        private UIAnimSequence RequestAcceptAnimation = default(UIAnimSequence);
        
        [SerializeField]
        private UIAnimSequence RequestRejectAnimation = default(UIAnimSequence);
        
        /// <summary>
        /// After either Setup, exactly one of these two properties is non-null, which tells member
        /// rows and request rows apart.
        /// </summary>
        public AllianceMember Membership { get; private set; }
        public AllianceMembershipRequest MembershipRequest { get; private set; }
        
        /// <summary>
        /// These are public delegate fields that hosts combine with +=. AllianceMembers attaches
        /// OnRemoveMember.
        /// </summary>
        public Action<AllianceMember> OnRemoveMember = default(Action<AllianceMember>);
        
        public Action<AllianceMember> OnPromoteMember = default(Action<AllianceMember>);
        
        public Action<AllianceMemberInfo> OnRequestAccepted = default(Action<AllianceMemberInfo>);
        
        public Action<AllianceMemberInfo> OnRequestRejected = default(Action<AllianceMemberInfo>);
        
        public void Setup(AllianceMember member, int rank, bool isCurrentUser = false)
        {
            this.Membership = member;
            this.MembershipRequest = null;
            if(roleText)
            {
                // The translation key is built from the lowercased role, so Leader looks up
                // "alliance-role-leader", with the plain role name as the fallback text.
                roleText.text = Lang.Tran("alliance-role-" + member.Role.ToString().ToLower(), member.Role.ToString());
            }
            if(nameText)
            {
                nameText.text = member.Name;
            }
            if(this.rankText)
            {
                // The number shown is whatever the caller passes. AllianceMembers passes the
                // 1-based position after sorting.
                this.rankText.text = rank.ToString();
            }
            if(currentUserBackground)
            {
                currentUserBackground.gameObject.SetActive(isCurrentUser);
            }
            this.SetupCustomData(member.CustomData);
        }
        
        public void Setup(AllianceMembershipRequest request, int index)
        {
            this.Membership = null;
            this.MembershipRequest = request;
            if(nameText)
            {
                nameText.text = request.Name;
            }
            if(this.rankText)
            {
                this.rankText.text = index.ToString();
            }
            if(currentUserBackground)
            {
                currentUserBackground.gameObject.SetActive(false);
            }
            if(roleText)
            {
                // Request rows hide the role label. The member Setup sets the label's text but
                // does not change whether it is active.
                roleText.gameObject.SetActive(false);
            }
            this.SetupCustomData(request.CustomData);
        }
        
        /// <summary>
        /// Every Setup hides the edit button and menu again, so SetEdit must be called after Setup
        /// for the button to appear. memberData is dereferenced without a check.
        /// </summary>
        private void SetupCustomData(PangolinAllianceMemberDataTO memberData)
        {
            if(this.editButton)
            {
                editButton.gameObject.SetActive(false);
            }
            if(this.editMenu)
            {
                editMenu.gameObject.SetActive(false);
            }
            if(this.avatarImage)
            {
                ResourceCache.LoadSpriteIntoImage(memberData.avatar, avatarImage);
            }
            if(reputationText)
            {
                // The highscore is shown in comma-shortened form via ScoreTracker.
                reputationText.text = ScoreTracker.GetCommaShortenedScore(memberData.highscore, false);
            }
        }
        
        public void ClickJoinRequestAccepted()
        {
            // This uses MembershipRequest, so it applies only to rows set up from a request.
            App.Instance.Profile.Alliance.StartAcceptAllianceRequest(this.MembershipRequest, delegate() {
                if(this.RequestAcceptAnimation)
                {
                    // Accept passes a default set of steps, while reject below calls the overload
                    // that takes no argument.
                    this.RequestAcceptAnimation.OnTriggerSequence(default(HashSet<UIAnimSequenceStep>));
                }
                if(this.OnRequestAccepted != default(Action<AllianceMemberInfo>))
                {
                    this.OnRequestAccepted(this);
                }
            }
            , delegate(int code, string message) {
                AllianceErrorDisplay.ShowErrorDialog(code, message);
                return true;
            }
            );
        }
        
        public void ClickJoinRequestRejected()
        {
            App.Instance.Profile.Alliance.StartRejectAllianceRequest(MembershipRequest, delegate() {
                if(this.RequestRejectAnimation)
                {
                    this.RequestRejectAnimation.OnTriggerSequence();
                }
                // The host is told about the rejection only after the server succeeds.
                if(this.OnRequestRejected != default(Action<AllianceMemberInfo>))
                {
                    this.OnRequestRejected(this);
                }
            }
            , delegate(int code, string message) {
                AllianceErrorDisplay.ShowErrorDialog(code, message);
                return true;
            }
            );
        }
        
        /// <summary>
        /// Only the button's visibility changes. The edit menu opens separately through
        /// ClickShowEditMenu.
        /// </summary>
        public void SetEdit(bool canEdit)
        {
            if(editButton)
            {
                editButton.gameObject.SetActive(canEdit);
            }
        }
        
        public void ClickShowEditMenu()
        {
            if(this.editMenu)
            {
                this.editMenu.gameObject.SetActive(true);
            }
        }
        
        public void ClickHideEditMenu()
        {
            if(this.editMenu)
            {
                this.editMenu.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Hides the menu, then queues a confirmation in which Yes runs DoRemoveMember and No only
        /// closes the dialog.
        /// </summary>
        public void ClickRemoveMember()
        {
            if(this.editMenu)
            {
                this.editMenu.gameObject.SetActive(false);
            }
            var btn0 = new BasicDialog.Button();
            btn0.IsClose = true;
            btn0.Text = Lang.Tran("alliance-member-remove-confirm-yes", "Yes!");
            btn0.Action = this.DoRemoveMember;
            var btn1 = new BasicDialog.Button();
            btn1.IsClose = true;
            btn1.Text = Lang.Tran("alliance-member-remove-confirm-no", "No!");
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-member-remove-confirm", "Are you sure you want to kick this member?"), false, new BasicDialog.Button[] {
            btn0, 
            btn1}));
        }
        
        private void DoRemoveMember()
        {
            // The host callback runs before Destroy. Unity's Destroy takes effect after the
            // current update, so the row still exists while the callback runs.
            App.Instance.Profile.Alliance.StartKickAllianceMember(Membership, delegate() {
                if(this.OnRemoveMember != default(Action<AllianceMember>))
                {
                    this.OnRemoveMember(Membership);
                }
                Destroy(this.gameObject);
            }
            , delegate(int code, string message) {
                AllianceErrorDisplay.ShowErrorDialog(code, message);
                // Kick failures are logged on the "Alliance" channel as well as shown to the
                // player.
                Logger.ErrorCh("Alliance", code, message);
                return true;
            }
            );
        }
        
        /// <summary>
        /// No server request is made here. Promoting is left entirely to whoever attached
        /// OnPromoteMember.
        /// </summary>
        public void ClickPromoteMember()
        {
            if(this.OnPromoteMember != default(Action<AllianceMember>))
            {
                this.OnPromoteMember(Membership);
            }
        }
    }
}
