/*
 * Treats a network call as finished once its status is Completed or Error; a null call or status
 * counts as unfinished.
 */
using pelvotro.network;
using pelvotro.rpc;

public static class NetworkUtil
{
	public static bool IsFinished( this INetworkCommand call )
	{
		bool isFinishedStatus = ( call != null
			&& call.CallStatus != null
			&& ( call.CallStatus.Status == NetworkCallStatus.Completed
				|| call.CallStatus.Status == NetworkCallStatus.Error ) );

		return isFinishedStatus;
	}
}
