namespace pelvotro.network
{
	public enum NetworkState
	{
		NONE,
		CONNECTED
	}
}
