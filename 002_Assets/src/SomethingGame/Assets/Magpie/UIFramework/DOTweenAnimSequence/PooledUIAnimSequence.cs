using UnityEngine;
using pelvotro.utils;

/// <summary>
/// Pooled Anim Sequence that removes itself from parent component once complete
/// </summary>
public class PooledUIAnimSequence : UIAnimSequence, IPoolableGameObject
{
	
	public PooledGameObject PooledObject { get; private set; }

	/// <summary>
	/// The listener is added once per instance, so every completion, including each replay,
	/// releases this object back to the pool.
	/// </summary>
	new protected void Awake()
	{
		Events.OnSequenceComplete.AddListener(() => { GameObjectPool.Release(this); });
	}

	public void OnPoolAwake()
	{
		// Looked up only once and kept across later reuses from the pool.
		if(PooledObject == null)
		{
			PooledObject = GetComponent<PooledGameObject>();
		}
	}
	
	public void OnPoolSleep()
	{
	}

    GameObject IPoolableGameObject.gameObject { get { return gameObject; } }

}
