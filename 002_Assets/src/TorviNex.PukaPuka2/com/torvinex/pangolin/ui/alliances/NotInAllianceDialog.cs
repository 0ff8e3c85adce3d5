/*
 * Dialog for a player outside any alliance. It shows their pending join request, lists recommended
 * alliances fetched asynchronously, and opens the create or find dialogs. Awake subscribes to
 * alliance bus events, and Init fills the pending slot from the profile and starts the
 * recommendation fetch. Joining or creating an alliance closes this dialog and opens
 * InAllianceDialog for the player's own alliance. Requesting or cancelling a join rebuilds the
 * pending slot from the profile's RequestedAlliance.
 */
using UnityEngine;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui.alliance;
using pelvotro.pangolin.events;

namespace pelvotro.pangolin.ui.alliances
{
	public class NotInAllianceDialog : BaseDialog
    {
        [SerializeField]
	    private AllianceInfo allianceItemPrefab;
        [SerializeField]
        private Transform scrollViewContent;
        [SerializeField]
        private Transform recomendedAlliancesContent;
        [SerializeField]
        private Transform pendingRequestContainer;
        [SerializeField]
        private Transform pendingRequestContent;

        protected override void Awake()
        {
            base.Awake();

            App.Instance.Bus.AddListener<AllianceCreated>(HandleAllianceCreated, this.gameObject);
            App.Instance.Bus.AddListener<AllianceJoined>(HandleAllianceJoined, this.gameObject);
            App.Instance.Bus.AddListener<AllianceRequestedJoin>(HandleAllianceRequestedJoin, this.gameObject);
            App.Instance.Bus.AddListener<AllianceCancelledJoinRequest>(HandleAllianceCancelJoinRequest, this.gameObject);			
        }

        public override void Init (RootUI rootUI)
        {
            base.Init(rootUI);

            HandlePendingRequest(App.Instance.Profile.Alliance.RequestedAlliance);
            
          App.Instance.Profile.Alliance.StartFindRecommendedAlliances(
                                                                       (Alliance[] alliances) =>
                                                                       {
                                                                           HandleRecommendedAlliances(alliances);
                                                                       },
                                                                       (errorCode, message) =>
                                                                       {
                                                                           Logger.ErrorCh("Alliance", errorCode, message);
                                                                           // The error callback only logs on the Alliance
                                                                           // channel; the boolean handed back to
                                                                           // StartFindRecommendedAlliances is always true here.
                                                                           return true;
                                                                       }
                                                                      );

        }

        protected void HandlePendingRequest(Alliance alliance)
        {
            // The pending section is visible exactly when a request exists, and its old item is
            // removed on every call, so this can be re-run after each request change.
            pendingRequestContainer.gameObject.SetActive(alliance != null);
            foreach (Transform child in pendingRequestContent)
            {
                Object.Destroy(child.gameObject);
            }
            if (alliance == null || allianceItemPrefab == null)
            {
                return;
            }

            AllianceInfo allianceInfoGO = Object.Instantiate(allianceItemPrefab) as AllianceInfo;
            Transform allianceItem = allianceInfoGO.GetComponent<Transform>();
            // Passing false keeps the instantiated item's local position, rotation and scale
            // relative to the new parent instead of preserving its world placement.
            allianceItem.SetParent(pendingRequestContent, false);
            allianceInfoGO.Setup(alliance);
        }


        protected void HandleRecommendedAlliances(Alliance[] alliances)
        {
            if (allianceItemPrefab == null || recomendedAlliancesContent == null)
            {
                return;
            }

            // Adds one AllianceInfo per result under the recommended content without removing
            // earlier children; the method returns early if the prefab or content is not assigned.
            for (int i = 0; i < alliances.Length; i++)
            {
                Alliance currAlliance = alliances[i];
                AllianceInfo allianceInfoGO = Object.Instantiate(allianceItemPrefab) as AllianceInfo;
                Transform allianceItem = allianceInfoGO.GetComponent<Transform>();
                allianceItem.SetParent(recomendedAlliancesContent, false);
                allianceInfoGO.Setup(currAlliance);
            }
        }

        private void HandleAllianceJoined(AllianceJoined obj)
        {
            // This dialog is closed first and then replaced by InAllianceDialog set up for the
            // player's own alliance.
            Close();			
			var prefab = Resources.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
			var dialog = App.Instance.RootUI.AddDialogPrefab( prefab );	
			var dialog_component = dialog.GetComponent<InAllianceDialog>();
			
			dialog_component.SetupMyAlliance();
        }

        private void HandleAllianceRequestedJoin(AllianceRequestedJoin obj)
        {
            // Unlike joining, this keeps the dialog open: it refreshes the pending slot and opens
            // InAllianceDialog for the alliance carried by the event.
            HandlePendingRequest(App.Instance.Profile.Alliance.RequestedAlliance);

			var prefab = Resources.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
			var dialog = App.Instance.RootUI.AddDialogPrefab( prefab );	
			var dialog_component = dialog.GetComponent<InAllianceDialog>();
			
			dialog_component.SetupAlliance( obj.alliance as Alliance );
        }        
        
        private void HandleAllianceCancelJoinRequest(AllianceCancelledJoinRequest obj)
        {
            // When the profile no longer holds a requested alliance, this hides the pending
            // section and clears its item.
            HandlePendingRequest(App.Instance.Profile.Alliance.RequestedAlliance);
        }

        private void HandleAllianceCreated(AllianceCreated obj)
        {
			Close();
            // Same flow as HandleAllianceJoined, but the prefab is loaded through ResourceCache
            // rather than Resources.
            var AllianceMDPrefab = ResourceCache.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
            var AllianceMDDialog = App.Instance.RootUI.AddDialogPrefab(AllianceMDPrefab).GetComponent<InAllianceDialog>();
            AllianceMDDialog.SetupMyAlliance();
        }

        public void ClickCreateAlliance()
        {
			// When AllianceErrorDisplay reports offline, the create dialog is not opened.
			if(AllianceErrorDisplay.IsOffline())
			{
				return;
			}
			
            var createAlliancePrefab = ResourceCache.Load<CreateAllianceDialog>("UIPrefabs/Alliance/CreateAllianceDialog");
            App.Instance.RootUI.AddDialogPrefab(createAlliancePrefab);
        }

        public void ClickFindAlliance()
        {
			// The same offline check guards opening the find dialog.
			if(AllianceErrorDisplay.IsOffline())
			{
				return;
			}
			
            var findAlliancePrefab = ResourceCache.Load<FindAllianceDialog>("UIPrefabs/Alliance/FindAllianceDialog");
            App.Instance.RootUI.AddDialogPrefab(findAlliancePrefab);
        }

        /// <summary>
        /// Lets the Esc key close this dialog.
        /// </summary>
        protected override bool CanCloseFromEscKey { get { return true; } }
    }
}
