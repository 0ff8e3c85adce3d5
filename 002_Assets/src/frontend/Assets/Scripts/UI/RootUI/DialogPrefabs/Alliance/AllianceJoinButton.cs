/*
 * A join button for one alliance. Awake wires its click to HandleJoin, and SetupAlliance stores
 * the target. A click first asks for confirmation naming the alliance, and only then does DoJoin
 * start the join; failures are shown through the shared error dialog.
 */
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using Pangolin = pelvotro.pangolin.model;
using UnityEngine;

namespace pelvotro.pangolin.ui.alliance
{
	public class AllianceJoinButton : MonoBehaviour, IAllianceComponent
	{
		[SerializeField]
		ButtonSymbol joinButton;

		Pangolin.Alliance alliance;

		void Awake()
		{
			// Falls back to a ButtonSymbol on the same object when none is assigned; with neither,
			// the click is never wired.
			if (!joinButton) 
			{
				joinButton = GetComponent<ButtonSymbol>();
			}
			if (joinButton) 
			{
				joinButton.SetOnClick(HandleJoin);
			}
		}


		public void SetupAlliance(Pangolin.Alliance alliance)
		{
			this.alliance = alliance;
		}

		void HandleJoin()
		{
			// Clicks before SetupAlliance has supplied an alliance do nothing.
			if (alliance != null)
			{
				BasicDialog.Show(App.Instance.CoroutineRunner,Lang.Tran("alliance-join-confirm-body","AllianceName",this.alliance.Data.name,"Do you want to join crew [AllianceName]?"), true, new BasicDialog.Button()
				{
					Text = Lang.Tran("alliance-join-button-yes","Yes! Join them!"),
					Action = DoJoin,
					IsClose = true
				}, new BasicDialog.Button()
				{
					Text = Lang.Tran("alliance-join-button-no","No, don't join."),
					IsClose = true
				});
			}
		}

		void DoJoin()
		{
			App.Instance.Profile.Alliance.StartJoinAlliance
			(
				alliance, 
				(result)=>
				{

				},
				HandleJoinError
			);
		}

		bool HandleJoinError(int errorCode, string errormessage)
		{
			AllianceErrorDisplay.ShowErrorDialog(errorCode, errormessage);
			return true;
		}
	}
}
