namespace pelvotro.network
{
	/// <summary>Told when the connection to the gateway comes up or goes down.</summary>
	public interface NetworkListener
	{
		void OnNetworkConnected();
		void OnNetworkDisconnected();
	}
}
