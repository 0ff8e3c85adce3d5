/*
 * Decides whether user-service replies reach their command. A gateway status of GW_OK ends
 * maintenance mode on the profile, GW_MAINTENANCE starts it, and any other status is logged; only
 * GW_OK passes. The response header then passes only with ReqRepStatus.OK.
 */
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using pelvotro.network.proto;

public class UserService : AbstractUserService
{
	public UserService() : base()
	{

	}

	protected override bool ReceiveServerClientHeader(ServerClientMessageHeader header)
	{
		if (header.status == GatewayStatus.GW_OK)
		{
			if (App.HasProfile)
				App.Instance.Profile.StopMaintenanceMode();

			return true;
		}
		else if (header.status == GatewayStatus.GW_MAINTENANCE)
		{
			if (App.HasProfile)
				App.Instance.Profile.StartMaintenanceMode();
		}
		else
		{
			Logger.Error(ErrorCodes.SocketGatewayError, "Gateway error: " + header.status);
		}

		// Both the maintenance and the error paths end here, so the payload is not decoded.
		return false;
	}

	protected override bool ReceivedResponseHeader(BaseResp header)
	{
		if (header.status == ReqRepStatus.OK)
		{
			return true;
		}
		else
		{
			Logger.Error(ErrorCodes.Network, "Userservice.ReceivedResponseHeader error " + header.status);

			return false;
		}
	}
}
