// Stand-in for UnityEngine.Events: UnityEvent invokes its persistent calls, then its runtime listeners, in the order they
// were added. A persistent call is what a prefab wires (a listener added while an asset is built, as Unity serializes a
// target and its method): Instantiate copies it onto the copy's own objects; RemoveListener and RemoveAllListeners leave it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();
        [NonSerialized] readonly List<Delegate> persistentCalls = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }
        internal void Add(Delegate d) { if (d != null) (EngineLoop.assetDepth > 0 ? persistentCalls : listeners).Add(d); }
        /// <summary>
        /// Only the first matching listener is removed. Unity removes every runtime call with the
        /// same target and method.
        /// </summary>
        internal void Remove(Delegate d) { int i = listeners.FindIndex(x => Equals(x, d)); if (i >= 0) listeners.RemoveAt(i); }

        internal void Raise(Action<Delegate> call) { foreach (var d in persistentCalls.Concat(listeners).ToArray()) call(d); }

        // Instantiate: the original's persistent calls, each on the copy of its target where the target was copied too.
        internal void CopyPersistentCalls(UnityEventBase original, IDictionary<Object, Object> copies)
        {
            foreach (var d in original.persistentCalls)
            {
                Object copy;
                persistentCalls.Add(d.Target is Object target && copies.TryGetValue(target, out copy) ? Delegate.CreateDelegate(d.GetType(), copy, d.Method) : d);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { Raise(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { Raise(d => ((UnityAction<T0>)d)(arg0)); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { Raise(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }
}
