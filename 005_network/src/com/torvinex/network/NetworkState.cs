/*
 * SANetwork's connection state: NONE when closed or lost, then CONNECTING, then CONNECTED.
 */
namespace pelvotro.network
{
	public enum NetworkState
	{
		NONE,
		CONNECTING,
		CONNECTED
	}
}
