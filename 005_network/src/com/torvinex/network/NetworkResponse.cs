/*
 * Groups a server-to-client header, the payload bytes and an INetwork reference.
 */
using pelvotro.network.proto;
using valvivex;
namespace pelvotro.network
{
	public class NetworkResponse
	{
		public ServerClientMessageHeader header;
		
		public byte[] payload;
		
		public INetwork network;
	}
}
