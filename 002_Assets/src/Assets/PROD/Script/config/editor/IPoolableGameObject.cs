/*
 * Contract for poolable objects: it exposes the GameObject and its PooledGameObject, and it has
 * parameterless hooks for when the pool wakes the object or puts it to sleep.
 */
using UnityEngine;

namespace pelvotro.utils
{
    public interface IPoolableGameObject
    {
        #region Props
        GameObject gameObject { get; }
        PooledGameObject PooledObject { get; }
        #endregion

        #region Methods
        void OnPoolAwake();
        void OnPoolSleep();
        #endregion
    }
}
