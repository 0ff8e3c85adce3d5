/*
 * Stores the player's answer to the startup terms and saves PlayerPrefs at once, then closes the
 * dialog on agreement or quits the application on refusal.
 */
using UnityEngine;

namespace pelvotro.pangolin.UI
{

    public class StartupTermsAndConditionsDialog : BaseDialog
    {
        public void HandleAgree()
        {
            PlayerPrefKeys.TermsAcceptedValue = true;
            PlayerPrefs.Save();
            Close();
        }

        public void HandleNo()
        {
            PlayerPrefKeys.TermsAcceptedValue = false;
            PlayerPrefs.Save();
            Application.Quit();
        }

    }
}
