/*
 * Keeps a stack of reusable T instances, filled up front with initialPoolSize new items.
 * GetOrCreate pops a sleeping item, or builds one when the stack is empty, then stamps it with a
 * fresh id from the supplied generator. Release resets the item, sets its id to zero and pushes it
 * back. A zero id marks an item as already released, so a second release is logged and ignored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace pelvotro.pangolin.model
{
	public class ModelPool<T> where T : IPoolableModel, new()
	{
		private readonly System.Collections.Generic.Stack<T> Sleeping;
		private Func<uint> idGenerator;

		public ModelPool(int initialPoolSize, System.Func<uint> InstanceIdGenerator)
		{
			idGenerator = InstanceIdGenerator;
			Sleeping = new System.Collections.Generic.Stack<T>(initialPoolSize);

			for (int i = 0;  i < initialPoolSize; i++)
			{
				Sleeping.Push(new T());
			}
		}

		public T GetOrCreate()
		{
			T item;
			if (Sleeping.Count > 0)
			{
				item = Sleeping.Pop();
			}
			else
			{
				item = new T();
			}
			item.InstanceId = idGenerator();

			return item;
		}

		public void Release(T item)
		{
			// Only a nonzero id counts as live, so an id of zero from the generator would make the
			// item unreleasable.
			if (item.InstanceId == 0)
			{
				Logger.ErrorCh("MPool", UnityEngine.Time.frameCount, "Double-release", typeof(T).FullName, "instanceId=", item.InstanceId, "hash=", item.GetHashCode());
				return;
			}

			item.PoolReset();
			item.InstanceId = 0;
			Sleeping.Push(item);
		}

		/// <summary>
		/// Calls to this method are compiled out unless MODEL_POOL_LOGGING is defined.
		/// </summary>
		[Conditional("MODEL_POOL_LOGGING")]
		static void DebugCh(string channel, int o1, string o2, string o3, string o4, uint o5, string o6, int o7)
		{
			Logger.Debug(Logger.Start()
				.Write(o1).Write(' ')
				.Write(o2).Write(' ')
				.Write(o3).Write(' ')
				.Write(o4).Write(' ')
				.Write(o5).Write(' ')
				.Write(o6).Write(' ')
				.Write(o7),
				channel);
		}
	}
}
