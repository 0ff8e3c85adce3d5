/*
 * Tests GameObjectPool reuse. A prefab is pooled once, TryGet activates the object under the given
 * parent, and Release deactivates it and moves it back under the pool. The next TryGet then hands
 * back that same object.
 */
using pelvotro.utils;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Core
{
    public class PoolTests
    {
        /// <summary>
        /// Counts the pool callbacks. Two TryGets and one Release are expected to give two awakes
        /// and one sleep.
        /// </summary>
        class Bullet : MonoBehaviour, IPoolableGameObject
        {
            public int awoken, slept;
            public PooledGameObject PooledObject { get; private set; }
            GameObject IPoolableGameObject.gameObject { get { return gameObject; } }
            public void OnPoolAwake() { awoken++; PooledObject = GetComponent<PooledGameObject>(); }
            public void OnPoolSleep() { slept++; }
        }

        [Fact]
        public void AReleasedObjectIsHandedBackByTheNextTryGet()
        {
            // The frame loop and engine objects are static, so leftovers from other tests are
            // cleared first.
            EngineLoop.Reset();
            var pool = new GameObject("Pool", typeof(GameObjectPool)).GetComponent<GameObjectPool>();
            var prefab = new GameObject("Bullet", typeof(Bullet));
            var road = new GameObject("Road").transform;
            pool.PrePool(prefab, 1);

            var first = pool.TryGet(prefab, road);
            var bullet = first.GetComponent<Bullet>();
            Assert.True(first.gameObject.activeSelf);
            Assert.Same(road, first.transform.parent);

            GameObjectPool.Release(bullet);
            Assert.False(first.gameObject.activeSelf);
            Assert.Same(pool.transform, first.transform.parent);

            var second = pool.TryGet(prefab, road);
            Assert.Same(first, second);
            Assert.True(second.gameObject.activeSelf);
            Assert.Equal(2, bullet.awoken);
            Assert.Equal(1, bullet.slept);
        }
    }
}
