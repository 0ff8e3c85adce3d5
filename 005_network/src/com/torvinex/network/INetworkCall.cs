namespace pelvotro.network
{
	/// <summary>One request sent through INetwork, and where it stands.</summary>
	public interface INetworkCall
	{
		NetworkCallStatus Status { get; }
		void Cancel();
	}
}
