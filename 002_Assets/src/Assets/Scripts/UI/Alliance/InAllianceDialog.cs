/*
 * Shows an alliance in one of two modes. SetupMyAlliance loads the player's own alliance, enables
 * the member-only objects and shows a pending join-request counter to leaders. SetupAlliance shows
 * another alliance with those objects hidden. Bus events for leaving, joining or requesting to
 * join close the dialog, and leaving also opens NotInAllianceDialog. A GetAllianceResult event
 * reloads the own-alliance view. A leader can open the join-request screen, and when it closes
 * this dialog recounts requests and relists members as needed.
 */
using UnityEngine;
using pelvotro.pangolin.model;
using pelvotro.pangolin.events;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.unityui;
using System;
using System.Linq;

namespace pelvotro.pangolin.ui.alliance
{
    public class InAllianceDialog : BaseDialog {
        [SerializeField]
        private AllianceInfo myCurrentAllianceInfo = default(AllianceInfo);
        
        [SerializeField]
        private AllianceMembers myCurrentAllianceMembers = default(AllianceMembers);
        
        [SerializeField]
        private AllianceManage myCurrentAllianceManage = default(AllianceManage);
        
        [SerializeField]
        private Transform[] allianceUserOnlyObjects = default(Transform[]);
        
        [SerializeField]
        private Transform allianceJoinRequestsButton = default(Transform);
        
        [SerializeField]
        private UITextSymbol allianceJoinRequestsCount = default(UITextSymbol);
        
        protected override void Awake()
        {
            base.Awake();
            App.Instance.Bus.AddListener<AllianceLeft>(this.HandleAllianceLeft, this.gameObject);
            App.Instance.Bus.AddListener<AllianceJoined>(this.HandleAllianceJoined, this.gameObject);
            App.Instance.Bus.AddListener<AllianceRequestedJoin>(this.HandleAllianceRequestedJoin, this.gameObject);
            App.Instance.Bus.AddListener<AllianceCancelledJoinRequest>(this.HandleAllianceCancelRequestJoin, this.gameObject);
            App.Instance.Bus.AddListener<GetAllianceResult>(this.HandleGotMyAlliance, this.gameObject);
            // The member list raises this event after a member has been kicked.
            this.myCurrentAllianceMembers.AllianceUpdated += OnMembersUpdated;
        }

        private void HandleGotMyAlliance(GetAllianceResult obj)
        {
            this.SetupMyAlliance();
        }

        private void OnMembersUpdated()
        {
            // Asks for the player's alliance to be refreshed, with an empty completion callback.
            App.Instance.Profile.Alliance.RefreshAlliance(App.Instance.Profile.Alliance.MyAlliance, () => { }, true);
        }

        /// <summary>
        /// Each sub-component is optional, but allianceUserOnlyObjects is looped over directly, so
        /// it must be assigned, even if it is empty.
        /// </summary>
        public void SetupMyAlliance()
        {
            if(this.myCurrentAllianceInfo)
            {
                this.myCurrentAllianceInfo.LoadMyCurrentAllianceInfo();
            }
            if(this.myCurrentAllianceMembers)
            {
                this.myCurrentAllianceMembers.LoadMyCurrentAllianceMembers();
            }
            if(this.myCurrentAllianceManage)
            {
                this.myCurrentAllianceManage.LoadAllianceInfo(false);
            }
            for (int i = 0; i < this.allianceUserOnlyObjects.Length; i++)
            {
                this.allianceUserOnlyObjects[i].gameObject.SetActive(true);
            }
            this.LoadMyCurrentRequests();
        }
        
        private void LoadMyCurrentRequests()
        {
            // The alliance is captured before the async member lookup, so the request count below
            // belongs to the alliance shown when this call was made.
            var alliance = App.Instance.Profile.Alliance.MyAlliance;
            // check if we have rights to manage requests.
            App.Instance.Profile.Alliance.StartGetMyAllianceMember((member) => this.SetMyAllianceRequests(alliance, member), (code, message) => true);
        }
        
        private void SetMyAllianceRequests(Alliance myAlliance, AllianceMember membership)
        {
            // The requests button is shown only to the Leader of this same alliance.
            bool showJoinRequests = myAlliance != default(Alliance) && myAlliance.Id == membership.AllianceId && membership.Role == AllianceRole.Leader;
            if(showJoinRequests && myAlliance != default(Alliance))
            { 
                App.Instance.Profile.Alliance.StartGetAllianceRequests(myAlliance, null, (myCurrentAlliance) => { 
                    // Only Pending requests in the fetched page are counted. A non-empty next-page
                    // token means more exist, so 20 pending with more pages shows "20+". With 0
                    // pending in the page, the button is hidden even when more pages exist.
                    int requestCount = myCurrentAlliance.GetMembershipRequests().Count(request => request.State == AllianceMembershipRequestState.Pending);
                    string requestText = null; 
                    if(string.IsNullOrEmpty(myCurrentAlliance.MembershipRequestsNextPageToken))
                    {
                        requestText = requestCount.ToString();
                    }
                    else
                    {
                        requestText = System.String.Format("{0}+", requestCount);
                    }
                    this.allianceJoinRequestsButton.gameObject.SetActive(requestCount > 0);
                    this.allianceJoinRequestsCount.Text = requestText;
                }, (code, message) => {
                    // When the request fetch fails, the button is hidden instead of showing a
                    // stale count.
                    this.allianceJoinRequestsButton.gameObject.SetActive(false);
                    return true;
                });
            }
            else
            {
                this.allianceJoinRequestsButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Views another alliance. The manage component and the requests button are not touched
        /// here. Member-only objects are hidden.
        /// </summary>
        public void SetupAlliance(Alliance alliance)
        {
            if(this.myCurrentAllianceInfo)
            {
                this.myCurrentAllianceInfo.Setup(alliance);
            }
            if(this.myCurrentAllianceMembers)
            {
                this.myCurrentAllianceMembers.SetupAlliance(alliance);
            }
            for (int i = 0; i < this.allianceUserOnlyObjects.Length; i++)
            {
                this.allianceUserOnlyObjects[i].gameObject.SetActive(false);
            }
        }
        
        private void HandleAllianceLeft(AllianceLeft left)
        {
            this.Close();
            // Leaving swaps this dialog for NotInAllianceDialog.
            var dialog = ResourceCache.Load<BaseDialog>("UIPrefabs/Alliance/NotInAllianceDialog");
            App.Instance.RootUI.AddDialogPrefab<BaseDialog>(dialog);
        }
        
        private void HandleAllianceJoined(AllianceJoined obj)
        {
            this.Close();
        }
        
        private void HandleAllianceRequestedJoin(AllianceRequestedJoin obj)
        {
            this.Close();
        }
        
        private void HandleAllianceCancelRequestJoin(AllianceCancelledJoinRequest obj)
        {
            // Compares object references. The dialog reacts only when the cancelled request is for
            // the exact alliance instance it is showing, and then reopens a fresh InAllianceDialog
            // for it. `as Alliance` passes null when the event's alliance is not an Alliance.
            if((object)this.myCurrentAllianceInfo.Alliance == (object)obj.alliance)
            {
                this.Close();
                var dialog = Resources.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
                var instance = App.Instance.RootUI.AddDialogPrefab<BaseDialog>(dialog);
                var allianceDialog = instance.GetComponent<InAllianceDialog>();
                allianceDialog.SetupAlliance(obj.alliance as Alliance);
            }
        }
        
        public void ClickShowAllianceJoinRequests()
        {
            if(AllianceErrorDisplay.IsOffline())
            {
                return;
            }
            // Leadership is checked again against a fresh member lookup before opening, and
            // compared with the displayed alliance rather than MyAlliance.
            App.Instance.Profile.Alliance.StartGetMyAllianceMember((member) => {
                bool showJoinRequests = myCurrentAllianceInfo.Alliance.Id == member.AllianceId && member.Role == AllianceRole.Leader;
                if(showJoinRequests)
                {
                    var dialog = Resources.Load<BaseDialog>("UIPrefabs/Alliance/AllianceRequestScreen");
                    var instance = App.Instance.RootUI.AddDialogPrefab<BaseDialog>(dialog);
                    var allianceDialog = instance.GetComponent<AllianceJoinRequestsDialog>();
                    // Subscribing to Closed lets the counter and member list be refreshed after
                    // requests have been handled.
                    allianceDialog.Closed += this.OnAllianceRequestsDialogClosed;
                    allianceDialog.Setup(this.myCurrentAllianceInfo.Alliance);
                }
            }
            , (code, message) => true);
        }

        /// <summary>
        /// The cast assumes Closed is raised only by the AllianceJoinRequestsDialog subscribed
        /// above. Any processed request triggers a recount, and an acceptance also rebuilds the
        /// member rows from MyAlliance.
        /// </summary>
        private void OnAllianceRequestsDialogClosed(SABaseDialog dialog)
        {
            var reqDialog = (AllianceJoinRequestsDialog)dialog;
            if (reqDialog.processedAnyRequest)
            {
                this.LoadMyCurrentRequests();
            }
            if (reqDialog.acceptedSomeone && this.myCurrentAllianceMembers)
            {
                this.myCurrentAllianceMembers.SetupAlliance(App.Instance.Profile.Alliance.MyAlliance);
            }
        }

        /// <summary>
        /// Escape closes this dialog.
        /// </summary>
        protected override bool CanCloseFromEscKey {
            get {
                return true;
            }
        }
    }
}
