/*
 * Shows the switcher object only while the network state equals requiredState. It syncs with the
 * current state on enable and follows state change events until it is disabled.
 */
using pelvotro.pangolin.events;
using UnityEngine;

namespace pelvotro.pangolin.ui.transitions
{
	/// <summary>
	/// Class to handle switching UI according to whether the device is currently connected to the internet.
	/// </summary>
	public class NetworkStatusSwitcher : MonoBehaviour 
	{
		[SerializeField] NetworkManager.NetworkState requiredState;
		[SerializeField] GameObject switcher;

		void OnEnable()
		{
			// Subscribing in OnEnable and unsubscribing in OnDisable means a disabled object
			// receives no state changes.
			App.Instance.Bus.AddListener<NetworkStateChange>(HandleNetworkStateChange);
			
			if(App.Instance && App.Instance.Network != null)
			{
				// Applies the current state at once, so the switcher is correct before the first
				// change event arrives.
				DoSwitch(App.Instance.Network.State);
			}
		}

        void OnDisable()
        {
            App.Instance.Bus.RemoveListener<NetworkStateChange>(HandleNetworkStateChange);
        }

		void HandleNetworkStateChange(NetworkStateChange change)
        {
            DoSwitch(change.newState);
        }

        void DoSwitch(NetworkManager.NetworkState state)
		{
            GameObjectUtils.SetActiveIfExists(switcher, state == requiredState);
		}
	}
}
