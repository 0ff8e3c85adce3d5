using System;
using System.Collections;
using pelvotro.network;
using pelvotro.rpc.userservice;

namespace pelvotro.rpc
{
	/// <summary>
	/// One request of the user service: its body goes in the BaseReq the service sends, the BaseResp that answers it
	/// comes back to HandleResponse when the gateway and the service say OK.
	/// </summary>
	public abstract class AbstractUserServiceCommand : INetworkCommand
	{
		public AbstractUserService Service { get; set; }

		public INetworkCall CallStatus { get; set; }

		public abstract ReqRepType RpcType { get; }

		public virtual float CustomTimeoutSeconds
		{
			get { return 0f; }
		}

		public abstract void PopulateRequest(BaseReq request);

		public abstract void HandleResponse(BaseResp response);

		public virtual void HandleMocked()
		{
			throw new NotImplementedException(GetType().FullName + ".HandleMocked()");
		}

		/// <summary>Executes the command and waits until its call has an answer, failed or was cancelled.</summary>
		public virtual IEnumerator CoroutineExecution(Action<AbstractUserServiceCommand> executeMethod)
		{
			executeMethod(this);
			while (CallStatus != null && CallStatus.Status == NetworkCallStatus.New)
			{
				yield return null;
			}
		}
	}
}
