/*
 * Builds and sends one BaseReq per user-service command: Execute stamps the request header with a
 * sequence id, timestamp, app version and ticket, lets the command add its payload, then either
 * runs the command's mocked path or sends through Parent. The reply must pass two overridable
 * gates, the gateway header check and then the response header check, and only when both return
 * true is HandleResponse called. ExecuteCoroutine wraps the same Execute in a profiled coroutine.
 * The rpcSequenceId counter is shared by all requests made through one instance.
 */
using UnityEngine;
using pelvotro.rpc.userservice;
using pelvotro.network;
using pelvotro.network.proto;
using valvivex;

namespace pelvotro.rpc
{
	public abstract class AbstractUserService : IRpcService
	{
		/// <summary>
		/// whenever we create a new request the sequence id for it
		/// is updated by this value. ID - unique within same app
		/// installs
		/// </summary>
		private int rpcSequenceId = 0;

		public RpcServices Parent { get; set; }



		public void OnResume()
		{

		}

		public void OnPause()
		{

		}

		public void Update()
		{

		}

		// The user service sends one BaseReq per command, not batches of game-service commands.
		public string ServiceName { get { return "userservice"; } }
		public void PopulateBatchRequest(BatchRequest batch) { }
		public void ReceivedBatchRespError(RpcError error) { Parent.Handler.ReceivedUnhandledError(error); }
		/// <summary>
		/// Batched game-service commands are rejected; only the AbstractUserServiceCommand
		/// overloads below do the work.
		/// </summary>
		public void Queue(IAuditCommand cmd) { throw new System.NotSupportedException("userservice: " + cmd); }
		public void Execute(IRpcCommand cmd) { throw new System.NotSupportedException("userservice: " + cmd); }
		public Coroutine ExecuteCoroutine(IRpcCommand cmd) { throw new System.NotSupportedException("userservice: " + cmd); }

		/// <summary>
		/// Overriden methods shold populate the header
		/// </summary>
		/// <param name="header"></param>
		protected virtual void PopulateClientServerHeader(ClientServerMessageHeader header)
		{
			header.service = "userservice";
		}

		protected virtual bool ReceiveServerClientHeader(ServerClientMessageHeader header)
		{
			return Parent.Handler.ReceiveServerClientHeader(header);
		}

		protected virtual void PopulateRequestHeader(BaseReq header)
		{
			// Pre-increment, so the first request of an instance gets id 1 and the next gets 2.
			header.id = ++rpcSequenceId;
			header.timestamp = ServerTime.NowMs;
			header.appVersion = Parent.Handler.AppVersion;
			
			if (Parent != null && Parent.Authentication != null)
			{
				header.authenticationTicket = Parent.Authentication.Ticket;
			}
		}

		protected abstract bool ReceivedResponseHeader(BaseResp header);

		public virtual void Execute(AbstractUserServiceCommand cmd)
		{
			BaseReq request = new BaseReq();
			cmd.Service = this;

			request.type = cmd.RpcType;

			PopulateRequestHeader(request);

			cmd.PopulateRequest(request);

			ClientServerMessageHeader clientServerHeader = Parent.CreateClientServerHeader();

			PopulateClientServerHeader(clientServerHeader);

			// In mocked mode the request is still built but never sent; the command gets a
			// MockedNetworkCall as its status.
			if (Parent.Config.Mocked)
			{
				cmd.CallStatus = new MockedNetworkCall();
				cmd.HandleMocked();
				return;
			}

			// The timeout is CustomTimeoutSeconds in milliseconds, truncated to int: 2.5 s gives
			// 2500.
			cmd.CallStatus = Parent.Send(clientServerHeader, request.ToBytes(), networkResp =>
			{
				// A rejected gateway header or a null payload drops the reply without calling the
				// command.
				if (ReceiveServerClientHeader(networkResp.header) && networkResp.payload != null)
				{
					BaseResp resp = ProtoInput.FromBytes<BaseResp>(networkResp.payload);

					if (ReceivedResponseHeader(resp))
					{
						cmd.HandleResponse(resp);
					}
				}
			},
			(int)(cmd.CustomTimeoutSeconds * 1000f));
		}

		public Coroutine ExecuteCoroutine(AbstractUserServiceCommand cmd)
		{
			cmd.Service = this;

			// The command's CoroutineExecution receives Execute as a delegate, and the coroutine
			// is started on Parent under the profiling label.
			return Parent.StartProfiledCoroutine("UserServiceCommand", cmd.CoroutineExecution(Execute));
		}
	}
}
