namespace pelvotro.network
{
	public enum NetworkCallStatus
	{
		Invalid,
		New,
		DATA_RECEIVED,
		CANCELLED,
		Failed,
		Completed,
		Error
	}
}
