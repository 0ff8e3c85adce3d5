/*
 * Presents one alliance's name, description, member count, logo and locked state. It shows only
 * the join, request, cancel-request or back buttons that fit the player's relation to that
 * alliance. Setup is the single refresh point: LoadMyCurrentAllianceInfo calls it at once with the
 * cached own alliance, again after a refresh, and then on AllianceUpdated events. Click handlers
 * confirm through BasicDialog when a pending request would be replaced or cancelled. They also
 * disable the request buttons while the asynchronous join or cancel call runs.
 */
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using Pangolin = pelvotro.pangolin.model;
using pelvotro.unityui;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.alliance
{	
	public class AllianceInfo : MonoBehaviour, IAllianceComponent
	{
		[SerializeField]
		private Text allianceNameText;
		[SerializeField]
		private Text allianceDescriptionText;
		[SerializeField]
		private Image allianceLogoImage;
		[SerializeField]
		private Text membersLabelText;

		Pangolin.Alliance alliance;
		public Pangolin.Alliance Alliance {
			get { return this.alliance; }
		}

		[SerializeField]
		private RectTransform allianceLockedIcon;

		[Header("Buttons")]
		[SerializeField]
		Transform JoinButtons;
		[SerializeField]
		Transform RequestJoinButtons;
		[SerializeField]
		Transform CancelRequestJoinButtons;
		[SerializeField]
		Transform BackButton;
		[SerializeField]
		private UIButtonSymbol [] AllianceRequestButtons;

		public void LoadMyCurrentAllianceInfo()
		{
			// The cached alliance is rendered first, then rendered again once RefreshAlliance
			// calls back.
			var alliance = @App.Instance.Profile.Alliance.MyAlliance;
			if(alliance!=null)
			{
				SetupAlliance(alliance);
				@App.Instance.Profile.Alliance.RefreshAlliance(alliance,
					() =>
					{
						Setup(alliance);
						// The update listener is added only inside the refresh callback, so update
						// events reach this entry only after the first refresh has completed.
						@App.Instance.Profile.EventBus.AddListener<AllianceUpdated>(OnMyAllianceUpdated, gameObject);
					}
				);
			}
		}
		void OnMyAllianceUpdated(AllianceUpdated obj)
		{
			Setup(obj.alliance as Pangolin.Alliance);
		}

		public void Setup(Alliance alliance)
		{
			this.alliance = alliance;

			if(allianceNameText)
			{
				allianceNameText.text = alliance.Data.name;
			}

			if(allianceDescriptionText)
			{
				allianceDescriptionText.text = alliance.Data.description;
			}

			if(membersLabelText)
			{
				membersLabelText.text = Lang.Tran("alliance-members-count", "count", alliance.MemberCount.ToString(), "[count] Members");
			}

			if(allianceLogoImage && alliance != null && alliance.CustomData != null)
			{
				// The logo is looked up by id in game config; an unknown id leaves whatever sprite
				// was already on the image.
				var logoConfig = GameConfigHandler.Instance.Data.GetCrewLogoById(alliance.CustomData.logo);
				if(logoConfig != null)
				{
					allianceLogoImage.sprite = ResourceCache.Load<Sprite>(logoConfig.sprite,ResourceCache.Scope.Permanent);
				}
			}

			if(allianceLockedIcon)
			{
				// The lock icon appears only for Closed alliances.
				allianceLockedIcon.gameObject.SetActive(this.alliance.Type == AllianceType.Closed);
			}

			var myAlliance = @App.Instance.Profile.Alliance.MyAlliance;
			var myRequestAlliance = @App.Instance.Profile.Alliance.RequestedAlliance;

			// notMyAlliance is false when this is the player's own alliance or the one with a
			// pending request. Example: a player with no alliance and a pending request to closed
			// alliance 7 views alliance 7; canRequest is false, canCancelRequest is true, and back
			// is hidden. Viewing open alliance 9 instead gives canJoin true.
			bool notMyAlliance = (myAlliance == null || myAlliance.Id != alliance.Id) && (myRequestAlliance == null || myRequestAlliance.Id != alliance.Id);
			bool canJoin = notMyAlliance && alliance.Type == AllianceType.Open;
			bool canRequest = notMyAlliance && alliance.Type == AllianceType.Closed;
			bool canCancelRequest = myRequestAlliance != null && myRequestAlliance.Id == alliance.Id && alliance.Type == AllianceType.Closed;
			bool isMyAlliance = myAlliance != null && myAlliance.Id == alliance.Id;
			
			if(JoinButtons != null)
			{
				JoinButtons.gameObject.SetActive(canJoin);
			}

			if(RequestJoinButtons != null)
			{
				RequestJoinButtons.gameObject.SetActive(canRequest);
			}

			if(CancelRequestJoinButtons != null)
			{
				CancelRequestJoinButtons.gameObject.SetActive(canCancelRequest);
			}

			if(BackButton != null)
			{
				BackButton.gameObject.SetActive(isMyAlliance);
			}
		}

		public void ClickJoinAlliance()
		{
			if(AllianceErrorDisplay.IsOffline())
			{
				return;
			}
			// A pending request already exists, and the confirmation text warns it will be
			// cancelled. DoJoinAlliance runs only from the Yes button.
			if(@App.Instance.Profile.Alliance.RequestedAlliance != null)
			{
				BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-request-overwrite-confirm", "This will cancel your current join request?"), false,
					new BasicDialog.Button(){IsClose = true, Text = Lang.Tran("alliance-request-overwrite-confirm-yes", "Yes, proceed!"), Action = DoJoinAlliance},
					new BasicDialog.Button(){IsClose = true, Text = Lang.Tran("alliance-request-overwrite-confirm-no", "No!")}
				));
			}
			else
			{
				DoJoinAlliance();
			}
		}

		void DoJoinAlliance()
		{
			// The request buttons stay disabled until either callback re-enables them, so further
			// clicks cannot start another join while this one is pending.
			SetRequestButtonsInteractable(false);
			@App.Instance.Profile.Alliance.StartJoinAlliance
			(
				alliance,
				(result) =>
				{
					SetRequestButtonsInteractable(true);
				},
				(errorCode,errorString) =>
				{
					SetRequestButtonsInteractable(true);
					AllianceErrorDisplay.ShowErrorDialog(errorCode,errorString);
					return true;
				}
			);
		}
		
		public void ClickCancelJoinRquest()
		{
			if(AllianceErrorDisplay.IsOffline())
				return;
			// Cancelling always asks first; DoCancelRequest runs only from the Yes button.
			BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-request-cancel-confirm","Are you sure you want to cancel your request?"), false,
				new BasicDialog.Button(){IsClose = true, Text = Lang.Tran("alliance-request-cancel-confirm-yes", "Yes, cancel!"), Action = DoCancelRequest},
				new BasicDialog.Button(){IsClose = true, Text = Lang.Tran("alliance-request-cancel-confirm-no", "No!")}
			));
		}


		
		void DoCancelRequest()
		{
			SetRequestButtonsInteractable(false);
			@App.Instance.Profile.Alliance.StartCancelAllianceRequest(alliance, 
				()=>
				{
					SetRequestButtonsInteractable(true);
				}, 
				(errorCode,errorString)=>
				{
					AllianceErrorDisplay.ShowErrorDialog(errorCode, errorString);
					Logger.ErrorCh ("Alliance", errorCode, errorString);
					SetRequestButtonsInteractable(true);
					return true;
				}
			);
		}

		public void ClickOpenAlliance()
		{
			// Loads the in-alliance dialog prefab from Resources by path and passes it this
			// entry's alliance.
			var prefab = Resources.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
			var prefabDialog = App.Instance.RootUI.AddDialogPrefab(prefab);
			var dialog = prefabDialog.GetComponent<InAllianceDialog>();
			dialog.SetupAlliance(this.alliance);
			return;
		}

		/// <summary>
		/// This is the IAllianceComponent entry point used by AllianceInfoList, routed into the
		/// same Setup.
		/// </summary>
		public void SetupAlliance(Alliance myAlliance)
		{
			Setup(myAlliance);
		}

		public void SetRequestButtonsInteractable(bool interactable)
		{
			// A null array or null slots are skipped, so unassigned buttons are tolerated.
			if(AllianceRequestButtons == null) return;

			for(int i = 0; i < AllianceRequestButtons.Length; i++) 
			{
				var button = AllianceRequestButtons[i];
				if (button == null)
				{
					continue;
				}
				button.Interactable = interactable;
			}
		}
	}
}
