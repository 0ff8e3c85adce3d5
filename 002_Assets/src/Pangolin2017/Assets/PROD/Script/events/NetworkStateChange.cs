/*
 * Event value for a NetworkManager state transition, carrying the manager itself together with
 * both its previous state and its new state.
 */
using pelvotro.pangolin;
using pelvotro.pangolin.events;

namespace pelvotro.pangolin.events
{
	public struct NetworkStateChange
	{
		public NetworkManager networkManager;
		public NetworkManager.NetworkState previousState;
		public NetworkManager.NetworkState newState;
	}
}
