/*
 * Keeps a queue of reusable objects per runtime type, up to MaxInstances each. GetOrCreate takes a
 * pooled instance and calls OnPoolAwake when it implements IInstancePoolable, or else builds a new
 * one. Return files an object under its exact runtime type, so a subclass instance is never handed
 * out by GetOrCreate of its base type.
 */
using System;
using System.Collections.Generic;

namespace pelvotro.utils
{
    public class InstancePools
    {
        public int MaxInstances = 100;
        private Dictionary<Type, Queue<Object>> poolsByType = new Dictionary<Type, Queue<object>>();

        public InstancePools()
        {
        }

        public static readonly InstancePools Shared = new InstancePools();

        public T GetOrCreate<T>() where T : new()
        {
            var kind = typeof (T);
            if (poolsByType.ContainsKey(kind))
            {
                var poolById = poolsByType[kind];
                if (poolById.Count > 0)
                {
                    var instance = (T) poolById.Dequeue();
                    if (instance is IInstancePoolable)
                    {
                        ((IInstancePoolable) instance).OnPoolAwake();
                    }
                    return instance;
                }
            }

            // For value types default(T) is non-null, so the default value is returned. Reference
            // types get a new instance.
            return default(T) != null ? default(T) : new T();
        }

        public void Return(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var kind = obj.GetType();
            Queue<Object> pool;
            poolsByType.TryGetValue(kind, out pool);
            if (pool == null)
            {
                pool = new Queue<object>();
                poolsByType[kind] = pool;
            }

            // Once a type holds MaxInstances objects, extra returns are not kept. OnPoolSleep is
            // still called on them.
            if (pool.Count < MaxInstances)
                pool.Enqueue(obj);

            if (obj is IInstancePoolable)
                ((IInstancePoolable) obj).OnPoolSleep();
        }
    }
}
