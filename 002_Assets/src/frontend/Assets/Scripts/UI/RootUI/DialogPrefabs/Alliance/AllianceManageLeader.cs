/*
 * Leader-only editing panel for the player's alliance. Name, description and logo edits become
 * asynchronous update requests, and the visible buttons depend on member count. Start subscribes
 * to the two editable fields and to the logo selector. LoadAlliance fills them from the alliance
 * data and stores the alliance, which SetupButtons reads. Name and description updates share the
 * waitingUpdate flag, so only one of them is in flight at a time; logo updates are not gated by
 * it.
 */
using pelvotro.alliances.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using Pangolin = pelvotro.pangolin.model;
using UI;
using UnityEngine;
using UnityEngine.Events;

namespace pelvotro.pangolin.ui.alliance
{
	public class AllianceManageLeader : MonoBehaviour
	{
		[SerializeField]
		EditableTextField editableName;
		[SerializeField]
		EditableTextField editableDescription;
		
		[SerializeField]
		AllianceLogoSelector logoSelector;

		[SerializeField]
		RectTransform allianceAppointNewLeaderButton;
		[SerializeField]
		RectTransform allianceOwnerLeaveButton;

		Pangolin.Alliance alliance;

		/// <summary>
		/// Set when a name or description update starts and cleared in both of its callbacks. While
		/// it is set, further edits to either field are dropped rather than queued.
		/// </summary>
		bool waitingUpdate;

		void Start()
		{
			editableName.TextUpdated += OnEditableNameUpdated;
			editableDescription.TextUpdated += OnEditableDescriptionUpdated;
			logoSelector.LogoSelected += OnLogoSelected;

			waitingUpdate = false;
		}

		void OnEditableNameUpdated(string name)
		{
			if(AllianceErrorDisplay.IsOffline())
			{
				return;
			}
			if (waitingUpdate) 
			{
				return;
			}
			waitingUpdate = true;
			App.Instance.Profile.Alliance.StartUpdateAllianceName(name, App.Instance.Profile.Alliance.MyAlliance, 
				(a) => 
				{
					// The field is written with the submitted value only when the update succeeds.
					editableName.Text = name;
					waitingUpdate = false;
				},
				(code,message) =>
				{
					AllianceErrorDisplay.ShowErrorDialog(code, message);
					waitingUpdate = false;
					return true;
				});
		}

		void OnEditableDescriptionUpdated(string description)
		{
			if(AllianceErrorDisplay.IsOffline())
			{
				return;
			}
			if (waitingUpdate) 
			{
				return;
			}
			waitingUpdate = true;
			
			App.Instance.Profile.Alliance.StartUpdateAllianceDescription(description, App.Instance.Profile.Alliance.MyAlliance, 
				(a) => 
				{
					editableDescription.Text = description;
					waitingUpdate = false;
				},
				(code,message) =>
				{
					AllianceErrorDisplay.ShowErrorDialog(code, message);
					waitingUpdate = false;
					return true;
				}
			);
		}

		void OnLogoSelected(CrewLogoConfig logoConfig)
		{
			if(AllianceErrorDisplay.IsOffline())
			{
				return;
			}

			// The logo is sent by config id against MyAlliance, not against the stored alliance
			// field.
			App.Instance.Profile.Alliance.StartUpdateAllianceLogo(logoConfig.id, App.Instance.Profile.Alliance.MyAlliance, 
				(a) => 
				{

				},
				(code,message) =>
				{
					AllianceErrorDisplay.ShowErrorDialog(code, message);
					return true;
				});
		}

		public void LoadAlliance(Pangolin.Alliance alliance)
		{
			this.alliance = alliance;
			editableName.Text = alliance.Data.name;
			editableDescription.Text = alliance.Data.description;
			
			if(alliance.Data.customData != null)
			{
				// customData is cast to PangolinAllianceDataTO to read the logo id.
				// SetSelectedLogo does not raise LogoSelected, so loading never sends a logo
				// update.
				logoSelector.SetSelectedLogo(((PangolinAllianceDataTO)alliance.Data.customData).logo);
			}

			SetupButtons();
		}
		
		public void SetupButtons()
		{
			var memberCount = alliance.MemberCount;
			// More than one member shows appoint-new-leader and hides leave; a sole member sees
			// only leave. For example, 1 member shows leave, and 3 members show appoint.
			var includesMembersInButton = memberCount > 1;

			if(allianceAppointNewLeaderButton)
			{
				allianceAppointNewLeaderButton.gameObject.SetActive(includesMembersInButton);
			}

			if(allianceOwnerLeaveButton)
			{
				allianceOwnerLeaveButton.gameObject.SetActive(!includesMembersInButton);
			}
		}
	}
}
