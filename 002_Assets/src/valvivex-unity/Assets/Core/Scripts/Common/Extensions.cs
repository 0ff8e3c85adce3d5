/*
 * A coroutine yield that waits for a NetworkManager to connect, ending once it is connected or
 * when the deadline for its current state passes.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public class TryConnectYieldInstruction : CustomYieldInstruction
{
	public TryConnectYieldInstruction( NetworkManager networkManager, float connectingTimeout, float timeoutSeconds )
	{
		this.networkManager = networkManager;
		// The disconnected deadline comes from the second constructor argument and the connecting
		// deadline from the third; both are fixed at construction.
		disconnectedTimeoutAt = DateTime.UtcNow.AddSeconds( connectingTimeout );
		connectingTimeoutAt = DateTime.UtcNow.AddSeconds( timeoutSeconds );
	}

	public override bool keepWaiting {
		get {
			switch( networkManager.State ) {
			case NetworkManager.NetworkState.Disconnected:
				return DateTime.UtcNow < disconnectedTimeoutAt ;
			case NetworkManager.NetworkState.Connecting:
				return DateTime.UtcNow < connectingTimeoutAt ;
			case NetworkManager.NetworkState.Connected:
				return false ;
			default:
				// A state outside these three throws instead of waiting forever.
				throw new InvalidOperationException( "Unhandled state " + networkManager.State );
			}
		}
	}

	private NetworkManager networkManager ;
	private DateTime disconnectedTimeoutAt ;
	private DateTime connectingTimeoutAt ;
}
