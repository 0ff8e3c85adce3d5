/*
 * Lets the player name, describe, pick a logo and membership type for a new alliance, showing the
 * configured creation cost beside the create button. A click stops when offline, checks that the
 * player can afford the cost (no configured cost counts as free), then builds the request data,
 * shows a transition and calls StartCreateAlliance. The cost is spent only in the success
 * callback, which then queues a confirmation dialog and closes this one. Both callbacks release
 * the transition lock.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.alliances;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.pangolin.ui.alliance;
using System;

namespace pelvotro.pangolin.ui.alliances
{
    public class CreateAllianceDialog : BaseDialog {
        [SerializeField]
        private InputField nameInput = default(InputField);
        
        [SerializeField]
        private InputField descriptionInput = default(InputField);
        
        [SerializeField]
        private AllianceLogoSelector logoSelector = default(AllianceLogoSelector);
        
        [SerializeField]
        private RadioGroup allianceTypeRadioGroup = default(RadioGroup);
        
        [SerializeField]
        private ResourceSymbol createCostResourceSymbol = default(ResourceSymbol);
        
        protected override void Awake()
        {
            base.Awake();
            Resource createAllianceCost = GameConfigHandler.Instance.Data.AllianceConfig.createAllianceCost;
            // With no cost configured, the symbol still appears but shows zero premium currency.
            if(createAllianceCost != default(Resource))
            {
                this.createCostResourceSymbol.Set(createAllianceCost.type, createAllianceCost.amount, 0, 0);
            }
            else
            {
                this.createCostResourceSymbol.Set(ResourceType.PremiumCurrency, 0, 0, 0);
            }
        }
        
        private void HandleAllianceCreated(IAlliance obj)
        {
            var btn0 = new BasicDialog.Button();
            btn0.Text = Lang.Tran("button-ok", default(string));
            btn0.IsClose = true;
            BasicDialog.AppendSequence(new BasicDialog.Parameters(Lang.Tran("alliance-created", "Well done! You've created your own crew"), true, new BasicDialog.Button[] {
            btn0}));
            this.Close();
        }
        
        public void ClickCreateAlliance()
        {
            // Returns before the cost check or any request when IsOffline reports true.
            if(AllianceErrorDisplay.IsOffline())
            {
                return;
            }
            Resource CreateAllianceCost = GameConfigHandler.Instance.Data.AllianceConfig.createAllianceCost;
            // The cost is read from config again at click time. Affordability is only checked
            // here, while the actual spending waits for the server's success reply.
            if(CreateAllianceCost == default(Resource) || App.Instance.Profile.Resources.CanAfford(CreateAllianceCost))
            {
                this.DoCreateAlliance();
            }
            else
            {
                // Nothing is sent to the server when the player cannot afford the cost.
                global::Logic.Requirements.Requirements.ShowCantAffordDialog("crew-creation");
            }
        }
        
        private void DoCreateAlliance()
        {
            AllianceType allianceType = AllianceType.Public;
            // The radio value is lowercased, so "ByRequest" or "byRequest" both map to OnRequest.
            // Any other value, including an empty one, falls through to Public.
            switch(this.allianceTypeRadioGroup.GetValue().ToLower())
            {
                case "byrequest":
                allianceType = AllianceType.OnRequest;
                break;
                default:
                allianceType = AllianceType.Public;
                break;
            }
            // The lock returned here is held across the async request and released in each of the
            // two callbacks below.
            var transitionLock = App.Instance.RootUI.ShowRandomTransition();
            var data = new AllianceDataTO();
            // Unity's bool conversion on the component makes a missing field send a null name
            // rather than throw.
            data.name = this.nameInput ? this.nameInput.text : null;
            data.description = this.descriptionInput ? this.descriptionInput.text : null;
            // The logo id is null when there is no selector or nothing has been selected yet.
            data.customData = new pelvotro.pangolin.model.PangolinAllianceDataTO {
                logo = (this.logoSelector != null && this.logoSelector.SelectedLogo != null) 
                    ? this.logoSelector.SelectedLogo.id 
                    : null,
            };
            App.Instance.Profile.Alliance.StartCreateAlliance(data, allianceType, delegate(Alliance alliance) {
                // Spending happens only after the server confirms creation, so a failed request
                // costs the player nothing.
                Resource createAllianceCost = GameConfigHandler.Instance.Data.AllianceConfig.createAllianceCost;
                if(createAllianceCost != default(Resource))
                {
                    App.Instance.Profile.Resources.Spend(createAllianceCost, RewardTerminal.CreateAlliance);
                }
                // Queues the OK dialog and closes this one before the transition is released.
                this.HandleAllianceCreated(alliance);
                transitionLock.Release();
            }
            , delegate(int errorCode, string errorString) {
                // On failure the dialog stays open with its inputs, so the player can retry.
                AllianceErrorDisplay.ShowErrorDialog(errorCode, errorString);
                transitionLock.Release();
                return true;
            }
            );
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
