using pelvotro.unityui;
using pelvotro.utils;
using UnityEngine;

/// <summary>
/// A world tracker (health bar, score popup) handed out by a GameObjectPool and given back by Release.
/// </summary>
public class WorldTrackingUI : SAUIWorldTracker, IPoolableGameObject
{
    public PooledGameObject PooledObject { get; private set; }

    public void Release()
    {
        GameObjectPool.Release(this);
    }

    public void OnPoolAwake()
    {
        if (PooledObject == null)
        {
            PooledObject = GetComponent<PooledGameObject>();
        }
    }

    public void OnPoolSleep()
    {
        LoseTracking();
    }

    GameObject IPoolableGameObject.gameObject { get { return gameObject; } }
}
