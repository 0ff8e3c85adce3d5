using System;
using System.Collections.Generic;
using valvivex;

namespace pelvotro.alliances.rpc
{
	// The game's rpc type of each alliance request (PlayerAlliance.SetupAllianceRegistry registers them at start).
	public static class AllianceRpcTypeRegistry
	{
		static readonly Dictionary<Type, int> rpcTypes = new Dictionary<Type, int>();

		public static void Register<T>(Enum rpcType) where T : ProtoItem
		{
			rpcTypes[typeof(T)] = Convert.ToInt32(rpcType);
		}

		public static int GetRpcTypeCode<T>() where T : ProtoItem
		{
			int code;
			if (!rpcTypes.TryGetValue(typeof(T), out code))
			{
				throw new InvalidOperationException(typeof(T).Name + " has no rpc type registered");
			}
			return code;
		}
	}
}
