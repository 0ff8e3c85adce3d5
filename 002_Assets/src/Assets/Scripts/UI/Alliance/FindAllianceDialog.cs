/*
 * Searches alliances by a typed term and lists the results. A search starts from either the search
 * button or the end of editing in the input field, shows a loading indicator and fills the
 * AllianceInfoList when results arrive. The loading indicator is hidden again on both success and
 * error. The dialog closes itself when an AllianceJoined event arrives on the app bus, such as
 * after joining one of the listed alliances.
 */
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui.alliance;
using pelvotro.alliances.commands;

namespace pelvotro.pangolin.ui.alliances
{
    public class FindAllianceDialog : BaseDialog {
        [SerializeField]
        private InputField searchTerm = default(InputField);
        
        [SerializeField]
        private ButtonSymbol searchButton = default(ButtonSymbol);
        
        [SerializeField]
        private AllianceInfoList allianceInfoList = default(AllianceInfoList);
        
        [SerializeField]
        private GameObject loadingIndicator = default(GameObject);
        
        protected override void Awake()
        {
            base.Awake();
            if(this.searchButton != default(ButtonSymbol))
            {
                this.searchButton.SetOnClick(this.HandleClickSearchButton);
            }
            if(this.searchTerm != default(InputField))
            {
                // Clears listeners already attached to the field, so that ending an edit runs only
                // this search handler.
                this.searchTerm.onEndEdit.RemoveAllListeners();
                this.searchTerm.onEndEdit.AddListener(this.HandleSearchTermChanged);
            }
            // Joining any alliance from the results closes the search dialog.
            App.Instance.Bus.AddListener<AllianceJoined>(this.HandleAllianceJoined, this.gameObject);
        }
        
        private void HandleAllianceJoined(AllianceJoined obj)
        {
            this.Close();
        }
        
        private void HandleSearchTermChanged(string text)
        {
            this.HandleClickSearchButton();
        }
        
        private void HandleClickSearchButton()
        {
            // An empty or missing term starts no request and leaves the indicator untouched. Each
            // non-empty submit starts a new request, and every reply that arrives rebuilds the
            // list.
            if(this.searchTerm && !string.IsNullOrEmpty(this.searchTerm.text))
            {    
                GameObjectUtils.SetActiveIfExists(this.loadingIndicator, true);
                App.Instance.Profile.Alliance.StartFindAlliances(this.searchTerm.text, delegate(Alliance[] alliances) {
                    if(this.allianceInfoList)
                    {
                        this.allianceInfoList.Setup(alliances);
                    }
                    GameObjectUtils.SetActiveIfExists(this.loadingIndicator, false);
                }
                , this.HandleError);
            }
        }
        
        /// <summary>
        /// Hides the loading indicator before showing the error, so it does not stay visible behind
        /// the dialog.
        /// </summary>
        private bool HandleError(int errorCode, string errormessage)
        {
            GameObjectUtils.SetActiveIfExists(this.loadingIndicator, false);
            AllianceErrorDisplay.ShowErrorDialog(errorCode, errormessage);
            return true;
        }
        
        protected override bool CanCloseFromEscKey {
            get {
                return true;
            }
        }
    }
}
