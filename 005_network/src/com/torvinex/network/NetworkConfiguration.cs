/*
 * Holds connection settings with default values: host and port, SSL and compression flags,
 * timeouts, retry and keep-alive values, and a logger. Each instance creates its own
 * HeaderExternalizer, and the logger starts as null.
 */
using System;
using pelvotro.network.proto;
using valvivex;
namespace pelvotro.network
{
	public class NetworkConfiguration
	{
		public INetworkLoggable logger;

		public HeaderExternalizer headerExternalizer = new HeaderExternalizer();
		
		public bool useSsl = true;
		
		public bool useCompression = true;

		public String host = "gw.gateway-int.example";

		public int port = 443;
	
		public int connectionTimeout = 15000;

		public int responseTimeout = 25000;

		public int soReadTimeout = 25000;

		public int soWriteTimeout = 25000;
		
		public int retryCount = 3;
		
		public int keepAliveTimer = 10000;

		public int retryWaitTime = 2000;

		public int timeTravelTolerance = 500;
		
		public NetworkConfiguration() : base()
		{
		}
	}
}
