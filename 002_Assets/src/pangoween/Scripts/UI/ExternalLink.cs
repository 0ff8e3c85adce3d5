/*
 * Opens the terms-and-conditions or privacy-policy URL, read from the global game config, through
 * Application.OpenURL.
 */
using pangolin;
using pangolin.Utility;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
    public class ExternalLink : MonoBehaviour
    {
        public void OpenTermsAndConditions()
        {
            Application.OpenURL(GameConfigHandler.Instance.Data.GlobalConfig.TermsAndConditionsUrl);
        }
        public void OpenPrivacyPolicy()
        {
            Application.OpenURL(GameConfigHandler.Instance.Data.GlobalConfig.PrivacyPolicyUrl);
        }
    }
}
