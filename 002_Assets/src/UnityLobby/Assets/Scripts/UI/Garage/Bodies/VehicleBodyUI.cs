/*
 * One garage list entry for a vehicle body, or for the default body when its config is null. Setup
 * fills the name, preview, selected and locked markers and picks which of two buttons shows and
 * what it does: remove when selected, fit when unlocked, none when locked. Unlock and attach
 * events on the profile bus re-run Setup so the entry follows the garage, and the help buttons
 * post a HelpTextRequest whose text depends on the state kept by the last Setup.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace pelvotro.pangolin.UI.Garage
{
    public class VehicleBodyUI : MonoBehaviour
    {
        [SerializeField]
        private Text nameLabel;

        [SerializeField]
        private VehicleDisplayUI vehicleDisplay;

        [SerializeField]
        private GameObject selectedBodyObject;

        [SerializeField]
        private GameObject[] lockedBodyObjects;

        [SerializeField]
        private ButtonSymbol textButton;

        [SerializeField]
        private pelvotro.unityui.UITextSymbol textButtonLabel;

        [SerializeField]
        private ButtonSymbol resourceButton;

        [SerializeField]
        private ResourceSymbol resourceButtonResource;

        [SerializeField]
        private UnityEngine.UI.Button[] helpActionButtons;

        private VehicleBodyConfig bodyConfig;
        private PlayerProfile playerProfile;
        private bool isUnlocked;

        protected void Awake()
        {
            // Every help button shares one handler; the text it posts is chosen at click time, not
            // here.
            foreach (UnityEngine.UI.Button helpActionButton in helpActionButtons)
            {
                helpActionButton.onClick.AddListener(OnHelpClick);
            }
        }

        private void OnHelpClick()
        {
            string text;
            // Reads bodyConfig and isUnlocked from the last Setup and fires on the stored
            // playerProfile, so Setup must have run before a click.
            if (bodyConfig != null)
            {
                if (isUnlocked)
                {
                    text = Lang.Tran(bodyConfig.infoText);
                }
                else
                {
                    text = Lang.Tran(bodyConfig.lockedText);
                }
            }
            else
            {
                text = Lang.Tran("vehiclebody-none-travis", "Sure! The classic! How about a fresh paint job instead?");
            }
            
            playerProfile.EventBus.Fire(new HelpTextRequest() {text = text});
        }

        public void Setup(VehicleBodyConfig bodyConfig, PlayerProfile playerProfile)
        {
            // Listeners are added only when a different profile is passed, so repeated Setup calls
            // with the same profile, as from the event handlers, don't register them again.
            if (playerProfile != this.playerProfile)
            {
                this.playerProfile = playerProfile;
                playerProfile.EventBus.AddListener<BodyUnlockedEvent>(HandleBodyUnlocked, gameObject);
                playerProfile.EventBus.AddListener<BodyAttachedEvent>(HandleBodyAttached, gameObject);
            }

            this.bodyConfig = bodyConfig;

            IPlayerGarage playerGarage = playerProfile.Garage;
            VehicleProfileTO vehicleTO = playerGarage.CurrentVehicle;

            if (nameLabel)
            {
                if (bodyConfig != null)
                {
                    nameLabel.text = Lang.Tran(bodyConfig.name);
                }
                else
                {
                    nameLabel.text = Lang.Tran("vehiclebody-default", "Default Body");
                }
            }

            if (vehicleDisplay)
            {
                if (bodyConfig != null)
                {
                    vehicleDisplay.Set(bodyConfig);
                }
                else
                {
                    // With no body config the preview is driven by the current vehicle's own
                    // profile.
                    vehicleDisplay.Set(vehicleTO);
                }
            }

            // The default entry uses 0 as its id, so it is marked selected when the current
            // vehicle's CurrentBody is 0.
            bool isSelected = vehicleTO.CurrentBody == (bodyConfig != null ? bodyConfig.id : 0);
            selectedBodyObject.SetActiveIfExists(isSelected);

            // The default body always counts as unlocked; lockedBodyObjects show only for a locked
            // body.
            isUnlocked = bodyConfig == null || playerProfile.Bodies.IsBodyUnlocked(bodyConfig);
            GameObjectUtils.SetAllActive(!isUnlocked, lockedBodyObjects);

            if (isSelected)
            {
                // The selected default entry has nothing to remove, so its text button stays
                // hidden, though the remove handler is still wired.
                bool showTextButton = bodyConfig != null;
                textButton.SetActiveIfExists(showTextButton);
                resourceButton.SetActiveIfExists(false);

                if (textButtonLabel)
                {
                    textButtonLabel.Text = Lang.Tran("button-remove", "REMOVE");
                }

                // Listeners are cleared first because Setup runs again on unlock and attach
                // events, and each run would otherwise stack another handler.
                textButton.OnClick.RemoveAllListeners();
                textButton.OnClick.AddListener(HandleRemove);
            }
            else if (isUnlocked)
            {
                
                
                // The priced button is used only when the body has an attachment cost above zero;
                // otherwise, including for the default body, the plain text button reads Fit.
                // Example: a cost amount of 0 gives the Fit text button.
                bool showResourceButton =
                    bodyConfig != null && bodyConfig.attachmentCost != null && bodyConfig.attachmentCost.amount > 0;

                textButton.SetActiveIfExists(!showResourceButton);
                resourceButton.SetActiveIfExists(showResourceButton);

                ButtonSymbol button;

                if (showResourceButton)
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
                // Locked entries get no active button; only the label text changes.
                textButton.SetActiveIfExists(false);
                resourceButton.SetActiveIfExists(false);

                textButtonLabel.Text = Lang.Tran("vehiclebody-locked", "Locked");
            }
        }

        private void HandleBodyUnlocked(BodyUnlockedEvent unlock)
        {
            // Compares config references, so only the entry for the body just unlocked rebuilds
            // itself.
            if (unlock.bodyConfig == bodyConfig)
            {
                Setup(bodyConfig, App.Instance.Profile);
            }
        }

        private void HandleBodyAttached(BodyAttachedEvent attach)
        {
            // Any attachment can move the selection between entries, so every entry rebuilds
            // whichever body was attached.
            Setup(bodyConfig, App.Instance.Profile);
        }

        private void HandleRemove()
        {
            // Uses the app's current profile rather than the one stored by Setup.
            App.Instance.Profile.Garage.AttachBody(null, pelvotro.FabricCore.Core.OpTypes.Real);
        }

        private void HandleFit()
        {
            PlayerProfile profile = App.Instance.Profile;
            // The Fake call only yields a result that chooses the outcome; the Real attach runs
            // only when that result is Success.
            PlayerGarage.FitBodyResult result = profile.Garage.AttachBody(bodyConfig, pelvotro.FabricCore.Core.OpTypes.Fake);
            switch (result)
            {
                case PlayerGarage.FitBodyResult.Success:
                    profile.Garage.AttachBody(bodyConfig, pelvotro.FabricCore.Core.OpTypes.Real);
                    break;
                case PlayerGarage.FitBodyResult.Error_NoCurrentVehicle:
                    break;
                // The owner is found by matching CurrentBody to this body's id, and a dialog asks
                // before ReattachBody moves the body; the cancel button only closes.
                case PlayerGarage.FitBodyResult.Error_BodyAlreadyAttachedToAnotherVehicle:

                    VehicleProfileTO otherVehicle = profile.Garage.Vehicles.Find(v => v.CurrentBody == bodyConfig.id);
                    string question = Lang.Tran("body-removefromother-question", "OtherVehicle", Lang.Tran(VehicleUtil.GetVehicleTemplate(otherVehicle).name, null), "I'll have to take this skin off your [OtherVehicle]. Is that ok?");
                    BasicDialog.Parameters dialogParams = new BasicDialog.Parameters(question, true, "UIPrefabs/BasicTravisDialog", new BasicDialog.Button[]
                    {
                        new BasicDialog.Button
                        {
                            Text = Lang.Tran("body-removefromother-yesremoveit", "Do it!"),
                            Action = () => { profile.Garage.ReattachBody(bodyConfig); },
                            IsClose = true,
                        },
                        new BasicDialog.Button
                        {
                            Text = Lang.Tran("body-removefromother-nocancel", "No, wait!"),
                            IsClose = true,
                        },
                    });
                    BasicDialog.AppendSequence(dialogParams);
                    break;
                case PlayerGarage.FitBodyResult.Error_CantAffordAttachment:
                    Logic.Requirements.Requirements.ShowCantAffordDialog("fit-body");
                    break;
                
                default:
                    // Any result value not handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
