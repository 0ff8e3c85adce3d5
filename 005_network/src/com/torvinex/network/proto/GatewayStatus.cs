namespace pelvotro.network.proto
{
	/// <summary>What the gateway says of the service in a ServerClientMessageHeader.</summary>
	public enum GatewayStatus
	{
		GW_OK = 0,
		GW_MAINTENANCE = 1
	}
}
