/*
 * Activates the target object only while the network state equals the configured one, following
 * state changes from the app's event bus while enabled.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui.transitions
{
    public class NetworkStatusSwitcher : MonoBehaviour
    {
        [SerializeField] private network.NetworkManager.NetworkState requiredState;
        [SerializeField] private GameObject switcher;

        private void OnEnable()
        {
            App.Instance.Bus.AddListener<events.NetworkStateChange>(HandleNetworkStateChange);
            // Applies the current state right away, since the listener responds only to later
            // change events. With no network manager the target is left as it is.
            if (App.Instance && App.Instance.Network != null)
            {
                DoSwitch(App.Instance.Network.State);
            }
        }

        private void OnDisable()
        {
            App.Instance.Bus.RemoveListener<events.NetworkStateChange>(HandleNetworkStateChange);
        }

        private void HandleNetworkStateChange(events.NetworkStateChange change)
        {
            DoSwitch(change.newState);
        }

        private void DoSwitch(network.NetworkManager.NetworkState state)
        {
            GameObjectUtils.SetActiveIfExists(switcher, state == requiredState);
        }
    }
}
