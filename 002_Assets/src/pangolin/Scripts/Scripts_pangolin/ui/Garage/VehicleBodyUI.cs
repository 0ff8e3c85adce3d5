/*
 * Drives one entry in the garage body list, where a null config stands for the default body. Setup
 * shows the body's name, preview, selected and locked markers, and picks one action button. The
 * entry re-runs Setup when the profile bus reports an unlock of this body or any body attachment.
 * Button handlers change the current vehicle's body through the garage. Fitting first tries a fake
 * attach to decide whether to attach directly, ask to move the body from another vehicle, or
 * prompt a purchase.
 */
using System;
using pelvotro.pangolin.events;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.Garage
{
	public class VehicleBodyUI : MonoBehaviour
	{
		[SerializeField] Text nameLabel;
		[SerializeField] VehicleDisplayUI vehicleDisplay;
		[SerializeField] GameObject selectedBodyObject;
		[SerializeField] GameObject[] lockedBodyObjects;
		[SerializeField] ButtonSymbol textButton;
		[SerializeField] UITextSymbol textButtonLabel;
		[SerializeField] ButtonSymbol resourceButton;
		[SerializeField] ResourceSymbol resourceButtonResource;
		[SerializeField] Button[] helpActionButtons;

		VehicleBodyConfig bodyConfig;
		PlayerProfile playerProfile;
		bool isUnlocked;


		protected void Awake()
		{
			// Help buttons are wired once, and the message is picked at click time from the state
			// left by the last Setup.
			foreach (var button in helpActionButtons)
			{
				button.onClick.AddListener(OnHelpClick);
			}
		}
		private void OnHelpClick()
		{
			string message;

			if (bodyConfig != null)
			{
				if (isUnlocked)
					message = Lang.Tran(bodyConfig.infoText);
				else
					message = Lang.Tran(bodyConfig.lockedText);
			}
			else
			{
				message = Lang.Tran("vehiclebody-none-travis", "Sure! The classic! How about a fresh paint job instead?");
			}

			playerProfile.EventBus.Fire(new HelpTextRequest()
			{
				text = message
			});
		}

		public void Setup(VehicleBodyConfig bodyConfig, PlayerProfile playerProfile)
		{
			// Listeners are added only when the profile changes, so calling Setup again for the
			// same profile does not register them twice.
			if (playerProfile != this.playerProfile)
			{
				this.playerProfile = playerProfile;
				playerProfile.EventBus.AddListener<BodyUnlockedEvent>(HandleBodyUnlocked, gameObject);
				playerProfile.EventBus.AddListener<BodyAttachedEvent>(HandleBodyAttached, gameObject);
			}
			this.bodyConfig = bodyConfig;

			var garage = playerProfile.Garage;
			var vehicle = garage.CurrentVehicle;

			if (nameLabel)
			{
				if (bodyConfig != null)
					nameLabel.text = Lang.Tran(bodyConfig.name);
				else
					nameLabel.text = Lang.Tran("vehiclebody-default", "Default Body");
			}

			if (vehicleDisplay)
			{
				if (bodyConfig != null)
					vehicleDisplay.Set(bodyConfig);
				else
					vehicleDisplay.Set(vehicle, null);
			}

			// The default entry has no id, so it counts as selected when the vehicle's CurrentBody
			// is 0.
			bool isSelected = (vehicle.CurrentBody == (bodyConfig != null ? bodyConfig.id : 0));
			selectedBodyObject.SetActiveIfExists(isSelected);

			isUnlocked = (bodyConfig == null || playerProfile.Bodies.IsBodyUnlocked(bodyConfig));
			GameObjectUtils.SetAllActive(!isUnlocked, lockedBodyObjects);

			// There are three states. A selected entry shows REMOVE, hidden for the default body.
			// An unlocked entry shows a Fit or cost button. A locked entry hides both buttons.
			if (isSelected)
			{
				bool showButton = (bodyConfig != null);
				textButton.SetActiveIfExists(showButton);
				resourceButton.SetActiveIfExists(false);
				if (textButtonLabel)
					textButtonLabel.Text = Lang.Tran("button-remove", "REMOVE");
				// Listeners are cleared first because Setup runs again on the same button after
				// every attach or matching unlock event.
				textButton.OnClick.RemoveAllListeners();
				textButton.OnClick.AddListener(HandleRemove);
			}
			else if (isUnlocked)
			{
				// A cost button is used only when attachmentCost exists with an amount above 0,
				// and the plain Fit button is used otherwise.
				bool showCost = (bodyConfig != null && bodyConfig.attachmentCost != null && bodyConfig.attachmentCost.amount > 0);
				textButton.SetActiveIfExists(!showCost);
				resourceButton.SetActiveIfExists(showCost);
				ButtonSymbol button;
				if (showCost)
				{
					resourceButtonResource.Set(bodyConfig.attachmentCost.type, bodyConfig.attachmentCost.amount, 0, 0);
					button = resourceButton;
				}
				else
				{
					textButtonLabel.Text = Lang.Tran("vehiclebody-attach", "Fit");
					button = textButton;
				}
				button.OnClick.RemoveAllListeners();
				button.OnClick.AddListener(HandleFit);
			}
			else
			{
				textButton.SetActiveIfExists(false);
				resourceButton.SetActiveIfExists(false);
				textButtonLabel.Text = Lang.Tran("vehiclebody-locked", "Locked");
			}
		}

		void HandleBodyUnlocked(BodyUnlockedEvent unlock)
		{
			// Only the entry for the unlocked body refreshes. Any attach may move the selected
			// marker, so HandleBodyAttached refreshes every entry.
			if (unlock.bodyConfig == bodyConfig)
			{
				Setup(bodyConfig, App.Instance.Profile);
			}
		}

		void HandleBodyAttached(BodyAttachedEvent attach)
		{
			Setup(bodyConfig, App.Instance.Profile);
		}

		void HandleRemove()
		{
			App.Instance.Profile.Garage.AttachBody(null, OpTypes.Real);
		}

		void HandleFit()
		{
			var profile = App.Instance.Profile;
			// The Fake call only reports whether fitting would succeed, and the Real attach
			// happens in the branch that handles the result.
			var result = profile.Garage.AttachBody(bodyConfig, OpTypes.Fake);
			switch (result)
			{
			case PlayerGarage.FitBodyResult.Success:
				profile.Garage.AttachBody(bodyConfig, OpTypes.Real);
				break;
			case PlayerGarage.FitBodyResult.Error_NoCurrentVehicle:
				break;
			case PlayerGarage.FitBodyResult.Error_BodyAlreadyAttachedToAnotherVehicle:
				// Finds the vehicle currently wearing this body so the question can name it, and
				// confirming calls ReattachBody.
				var vehicle = profile.Garage.Vehicles.Find(v => v.CurrentBody == bodyConfig.id);
				var questionMessage = Lang.Tran("body-removefromother-question", 
					"OtherVehicle", Lang.Tran(VehicleUtil.GetVehicleTemplate(vehicle).name, null), 
					"I'll have to take this skin off your [OtherVehicle]. Is that ok?");
				BasicDialog.Parameters reattachParams = new BasicDialog.Parameters(questionMessage, true,
					"UIPrefabs/BasicTravisDialog", new BasicDialog.Button[]{
						new BasicDialog.Button(){
							Text = Lang.Tran("body-removefromother-yesremoveit", "Do it!"),
							Action = () => profile.Garage.ReattachBody(bodyConfig),
							IsClose = true,
						},
						new BasicDialog.Button(){
							Text = Lang.Tran("body-removefromother-nocancel", "No, wait!"),
							IsClose = true,
						},
					});
				BasicDialog.AppendSequence(reattachParams);
				break;
			case PlayerGarage.FitBodyResult.Error_CantAffordAttachment:
				// The third argument is a callback that performs the real attach.
				InsufficentFundsDialog.TryPromptPurchase(
					App.Instance.Profile.MainShop,
					bodyConfig.attachmentCost,
					() => profile.Garage.AttachBody(bodyConfig, OpTypes.Real),
					null,
					ConfirmDialog.ShowCannotAffordWithoutGoToShopButton); break;
			default:
				// Any result not handled above throws.
				throw new ArgumentOutOfRangeException();
			}
		}
	}
}
