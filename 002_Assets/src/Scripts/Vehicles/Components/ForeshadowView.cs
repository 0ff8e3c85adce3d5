/*
 * Shows an obstacle's foreshadow marker as a pooled object that tracks the obstacle's foreshadow
 * runner. MakeView returns null when the definition has no foreshadow prefab. Otherwise it takes
 * an instance from the pool, ensures a ForeshadowView component and calls Init. Start finds the
 * sprite among the children, and Tick scales and moves it each frame; these methods are virtual so
 * subclasses can extend them.
 */
using pelvotro.pangolin.View;
using pelvotro.utils;
using UnityEngine;

public class ForeshadowView : MonoBehaviour, ITickable, pelvotro.utils.IPoolableGameObject {

	public ObstacleModel Model { get; private set; }
	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }
	public SpriteRenderer Sprite { get; protected set; }
	
	public static ForeshadowView MakeView(ObstacleModel model, GameObject parent, GameObjectPool pool) {
		// if no foreshadow, return null
		if (string.IsNullOrEmpty(model.Definition.foreshadowPrefab)) {
			return null;
		}

		var prefab = ResourceCache.Load<GameObject>(model.Definition.foreshadowPrefab);

		if (prefab == null) {
			Debug.LogError("FAILED to load " + model.Definition.foreshadowPrefab);
		}

		var pooledGO = pool.TryGet(prefab);
		if (parent) {
			pooledGO.transform.SetParent(parent.transform, false);
		}

		var view = pooledGO.gameObject.AddMissingComponent<ForeshadowView>();

		view.Init(model, pool);

		return view;
	}

	protected virtual void Start() {
		UpdateSprite();
	}

	protected void UpdateSprite()
	{
		Sprite = GetComponentInChildren<SpriteRenderer>();
	}

	protected virtual void Init(ObstacleModel model, GameObjectPool pool) {
		Model = model;
		Pool = pool;
	}

	/// <summary>
	/// Scaling waits for a sprite and positioning waits for a ForeshadowRunner, and either step can
	/// be skipped without the other.
	/// </summary>
	public virtual void Tick(float deltaTime) {
		if (Model == null || Model.Definition == null) {
			return;
		}

		if (Sprite != null && Sprite.sprite != null)
		{
			float worldScale = ViewManager.CalculateWorldScale(Model.Definition.foreshadowWorldSize, Sprite.sprite.bounds.size.y);
			transform.localScale = new Vector3(worldScale, worldScale, 1f);
		}

		if (Model.ForeshadowRunner != null) {
			transform.position = new Vector3(Model.ForeshadowRunner.Position, Model.ForeshadowRunner.Distance, 0f);
		}
	}

	#region IPoolableGameObject
	public void OnPoolAwake() {
		if (PooledObject == null) {
			PooledObject = GetComponent<PooledGameObject>();
		}
	}

	public void OnPoolSleep() {
	}

	GameObject IPoolableGameObject.gameObject { get { return this.gameObject; } }

	#endregion
}
