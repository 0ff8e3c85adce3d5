/*
 * Reports vault balance gains to analytics: Start subscribes a static handler to VaultChange
 * events on the App bus. The handler builds a "reward.receive" parameter dictionary, has
 * PangolinAnalytics add application and client parameters to it, then sends it through
 * Analytics.TrackEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using pelvotro.pangolin.events;

namespace pelvotro.pangolin.analytics
{
    /// <summary>
    /// Connector script that implements and attaches to App event handlers, and pushes data to the analytics subsystem
    /// </summary>
    public class PangolinAnalyticsConnector : MonoBehaviour
    {
        void Start()
        {
            App.Instance.Bus.AddListener<VaultChange>(HandleVaultChange);
        }
	
		private static void HandleVaultChange(VaultChange change) {
			// Losses, unchanged balances and changes without a causing currency send nothing.
			if (change.newAmount > change.prevAmount && change.causingCurrency != null) {
				var eventName = "reward.receive";
				var eventParams = new Dictionary<String, object> ();
				eventParams ["attributes:ig_item"] = "Vault_" + change.causingCurrency.resource;
				eventParams ["attributes:ig_item_group"] = "Vault";
				// The quantity is the gain; a balance going from 40 to 65 gives 25.
				eventParams ["attributes:ig_item_quantity"] = change.newAmount - change.prevAmount;
				if(change.causingCurrency.resource == pelvotro.pangolin.config.ResourceType.PremiumCurrency) {
					eventParams ["attributes:ig_vault_gem_balance"] = change.newAmount;
				}
				eventParams ["attributes:reward_source"] = "Somewhere";
				
				PangolinAnalytics.AddApplicationParameters(eventParams);
				PangolinAnalytics.AddClientParameters(eventParams);
				
				global::Analytics.TrackEvent(eventName, eventParams);
			}
		}
    }
}
