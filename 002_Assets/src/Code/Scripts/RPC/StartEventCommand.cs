/*
 * Asks the game service to start an event by id and hands the response to the callback given at
 * construction, which HandleResponse invokes without a null check.
 */
using pelvotro.pangolin.commands;
using System;

public class StartEventCommand : AbstractGameServiceRpc<StartEventReq, StartEventResp>
{
	private string eventId;
	private Action<StartEventResp> responseHandler;

	public StartEventCommand( string eventId, Action<StartEventResp> responseHandler )
	{
		this.eventId = eventId;
		this.responseHandler = responseHandler;
	}

	public override RpcType RpcEnumType
	{
		get
		{
			return RpcType.StartEvent;
		}
	}

	protected override void PopulateRequest( StartEventReq request )
	{
		request.eventId = this.eventId;
	}

	protected override void HandleResponse( StartEventResp response )
	{
		responseHandler( response );
	}
}
