using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.events;
using pelvotro.pangolin.config;

namespace UI.Subscription
{
    /// <summary>
    /// Manages a UI for a given subscription instance. Requires particular serialized field values on the
    /// base UI and child objects.
    /// </summary>
    public class SubscriptionInfo : MonoBehaviour
    {
        /// <summary>
        /// Inside this class `name` means this Text field, not the inherited object name.
        /// </summary>
        [SerializeField]
        private Text name;

        // Don't forget to set up serialised field references in the prefab
        public void Setup(SubscriptionReward subscriptionReward)
        {

            SubscriptionConfig config = subscriptionReward.subscriptionConfig;

            // The text is set only when config, the Text reference and config.name all exist.
            // Otherwise the label keeps its prefab text.
            if (config != null &&
                name && config.name != null)
            {
                name.text = Lang.Tran(config.name);
            }
        }
    }
}
