namespace pelvotro.network
{
	/// <summary>Why the connection failed for good (INetwork.OnFatalError).</summary>
	public enum NetworkErrorType
	{
		CONNECT_FAILED,
		SSL_FAILED
	}
}
