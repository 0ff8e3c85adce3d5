namespace pelvotro.network
{
	/// <summary>Where the network layer writes its log lines (NetworkConfiguration.logger).</summary>
	public interface INetworkLoggable
	{
		void LogNetwork(string message);
		void LogNetworkError(string message);
	}
}
