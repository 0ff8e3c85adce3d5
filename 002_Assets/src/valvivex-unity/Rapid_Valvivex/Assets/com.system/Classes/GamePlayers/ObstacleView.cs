/*
 * Draws an obstacle and turns trigger contacts into game events. MakeView loads the model's
 * prefab, takes a pooled instance, adds an ObstacleView if missing and binds it to the model and
 * pool. Each Tick copies the runner's position and distance to x and y and scales the sprite to
 * the obstacle's world size. OnPoolSleep drops the model, which makes Tick and contact handling do
 * nothing until the next Init.
 */
using pelvotro.utils;
using UnityEngine;

/// <summary>
/// An obstacle on the road: follows its model, reports the vehicles that hit it (or dodge it) to the obstacle's
/// controller, and explodes when destroyed.
/// </summary>
public class ObstacleView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public ObstacleModel Model { get; private set; }
	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }
	public SpriteRenderer Sprite { get; private set; }

	/// <summary>
	/// Captured at Init; if the model later carries another InstanceId, contacts are ignored.
	/// </summary>
	uint modelInstanceId = 0;

	public static ObstacleView MakeView(ObstacleModel model, GameObject parent, GameObjectPool pool)
	{
		// No prefab path means no view, and callers get null.
		if (string.IsNullOrEmpty(model.Definition.prefab))
		{
			return null;
		}

		var prefab = ResourceCache.Load<GameObject>(model.Definition.prefab);
		if (prefab == null)
		{
			Debug.LogError("FAILED to load " + model.Definition.prefab);
			return null;
		}

		var pooledGO = pool.TryGet(prefab);
		if (parent)
		{
			// The false argument keeps the instance's local transform under the new parent.
			pooledGO.transform.SetParent(parent.transform, false);
		}

		var view = pooledGO.gameObject.AddMissingComponent<ObstacleView>();
		view.Init(model, pool);
		return view;
	}

	protected void Start()
	{
		// Until Start runs, Tick uses the fallback scale of 100.
		Sprite = GetComponentInChildren<SpriteRenderer>();
	}

	public void Init(ObstacleModel model, GameObjectPool pool)
	{
		Model = model;
		modelInstanceId = model.InstanceId;
		Pool = pool;
	}

	public void Tick(float deltaTime)
	{
		if (Model == null || Model.Definition == null)
		{
			return;
		}

		float worldScale = Sprite != null && Sprite.sprite != null ? ViewManager.CalculateWorldScale(Model.Definition.worldSize, Sprite.sprite.bounds.size.y) : 100f;
		// Flipped mirrors the sprite with a negative x scale.
		transform.localScale = new Vector3(Model.Flipped ? -worldScale : worldScale, worldScale, 1f);
		// Lateral position maps to x and distance along the road to y.
		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0);
	}

	protected void OnTriggerEnter2D(Collider2D other)
	{
		if (Model == null || Model.InstanceId != modelInstanceId)
		{
			return;
		}

		var collision = other.transform.GetComponent<VehicleCollisionEvent>();
		// Only colliders carrying a VehicleCollisionEvent whose vehicle has a valid model count.
		if (collision == null || collision.ParentVehicle == null || !collision.ParentVehicle.ModelValid)
		{
			return;
		}

		// The reported point lies halfway between the two transforms.
		Vector3 point = Vector3.Lerp(other.transform.position, transform.position, 0.5f);
		if (collision.OnlySendDodgeEvent)
		{
			// Dodge-only colliders notify the model; all others go to the controller as
			// collisions.
			Model.OnDodge(collision.ParentVehicle.Model, point);
		}
		else
		{
			Model.Controller.CollisionEventFromView(collision.ParentVehicle.Model, point);
		}
	}

	public void Explode()
	{
		if (string.IsNullOrEmpty(Model.Definition.explosionPrefab))
		{
			return;
		}

		GameObject prefab = ResourceCache.Load<GameObject>(Model.Definition.explosionPrefab);
		if (prefab != null)
		{
			// The explosion comes from the same pool and is only positioned here.
			var explosion = Pool.TryGet(prefab);
			explosion.transform.position = transform.position;
		}
	}

	public void OnPoolAwake()
	{
		// Looks up the PooledGameObject once, on the first wake.
		if (PooledObject == null)
		{
			PooledObject = GetComponent<PooledGameObject>();
		}
	}

	public void OnPoolSleep()
	{
		Model = null;
	}

	/// <summary>
	/// Explicit implementation hands the interface this component's GameObject.
	/// </summary>
	GameObject IPoolableGameObject.gameObject { get { return this.gameObject; } }
}
