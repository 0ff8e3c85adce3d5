using System;
using pelvotro.network.proto;

namespace pelvotro.network
{
	/// <summary>A connection to the game's gateway that sends framed requests and hands back their responses.</summary>
	public interface INetwork : IDisposable
	{
		ConnectionInfo ConnectionInfo { get; }
		int NumberOfRequestsInQueue { get; }
		NetworkListener NetworkListener { get; set; }
		Action<NetworkErrorType> OnFatalError { get; set; }

		void Connect();
		void Pause();
		void Resume();
		void Disconnect();
		void FlushCallsBlocking(float seconds);
		INetworkCall Send(ClientServerMessageHeader header, byte[] payload, INetworkResponseListener listener);
	}

	public class ConnectionInfo
	{
		public NetworkState State;
	}
}
