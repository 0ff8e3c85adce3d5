namespace pelvotro.network
{
	/// <summary>Receives the response to one request, within its timeout (0: the configured one).</summary>
	public interface INetworkResponseListener
	{
		int TimeoutMilliseconds { get; }
		void OnNetworkResponse(NetworkResponse response);
	}
}
