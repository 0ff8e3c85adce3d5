/*
 * Shows the management view for the player's own alliance, switching between the leader panel and
 * the member view by role. LoadAllianceInfo refreshes the cached alliance, optionally bypassing
 * the cache, and then calls Setup. Setup fetches the player's own member record, and only a Leader
 * gets the owner panel, loaded with the alliance. Leaving requires confirmation. It then runs with
 * the request buttons disabled and a screen transition shown until one of the callbacks releases
 * it.
 */
using pelvotro.alliances.commands;
using pelvotro.pangolin.model;
using Pangolin = pelvotro.pangolin.model;
using pelvotro.unityui;
using UnityEngine;

namespace pelvotro.pangolin.ui.alliance
{
	public class AllianceManage : MonoBehaviour
	{
		[SerializeField]
		private AllianceManageLeader allianceOwnerContent;
		[SerializeField]
		private RectTransform allianceMemberContent;

		[SerializeField]
		private UIButtonSymbol [] AllianceRequestButtons;
		

		/// <summary>
		/// Does nothing when the player has no alliance.
		/// </summary>
		public void LoadAllianceInfo(bool ignoreCache = false)
		{
			var alliance = @App.Instance.Profile.Alliance.MyAlliance;
			if(alliance!=null)
			{
				@App.Instance.Profile.Alliance.RefreshAlliance(alliance,
					() =>
					{
						Setup(alliance);
					},
					ignoreCache
				);
			}
		}

		public void Setup(Pangolin.Alliance alliance)
		{
			@App.Instance.Profile.Alliance.StartGetMyAllianceMember
			(
				(member) =>
				{
					// Role picks which panel is visible; when both are assigned, exactly one is
					// shown.
					bool isOwner = member.Role == AllianceRole.Leader;

					if(allianceMemberContent)
					{
						allianceMemberContent.gameObject.SetActive(!isOwner);
					}

					if(allianceOwnerContent)
					{
						allianceOwnerContent.gameObject.SetActive(isOwner);
					}
					if(isOwner)
					{
						allianceOwnerContent.LoadAlliance(alliance);
					}
				},
				(a,b)=>
				{
					return true;
				}
			);
		}

		public void SetRequestButtonsInteractable(bool interactable)
		{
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

		public void ClickLeaveAlliance()
		{
			if(AllianceErrorDisplay.IsOffline())
			{
				return;
			}
			BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-leave-confirm", "Are you sure you want to leave your crew?"), false,
				new BasicDialog.Button(){IsClose = true, Text = Lang.Tran("alliance-leave-confirm-yes", "Yes, leave!"), Action = DoLeaveAlliance},
				new BasicDialog.Button(){IsClose = true, Text = Lang.Tran("alliance-leave-confirm-no", "No, stay!")}
			));
		}

		void DoLeaveAlliance()
		{
			SetRequestButtonsInteractable(false);
			// The transition handle is released in both the success and the error callback.
			var transition = App.Instance.RootUI.ShowRandomTransition();
			@App.Instance.Profile.Alliance.StartLeaveAlliance(
				()=>
				{
					SetRequestButtonsInteractable(true);
					transition.Release();
				},
				(errorCode, errorString)=>
				{
					SetRequestButtonsInteractable(true);
					AllianceErrorDisplay.ShowErrorDialog(errorCode, errorString);
					transition.Release();
					// After a failed leave, the view reloads with the cache bypassed so it
					// reflects freshly fetched alliance data.
					LoadAllianceInfo(true);
					return true;
				}
			);
		}
	}
}
