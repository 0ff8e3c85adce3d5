namespace pelvotro.network
{
	public enum NetworkCallStatus
	{
		Invalid,
		New,
		DATA_RECEIVED,
		CANCELLED,
		Failed,
		// The names NetworkUtil.IsFinished reads for a call answered or failed: the same states.
		Completed = DATA_RECEIVED,
		Error = Failed
	}
}
