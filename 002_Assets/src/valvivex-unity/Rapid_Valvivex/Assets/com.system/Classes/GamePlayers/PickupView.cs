/*
 * Turns a pickup model into a pooled sprite on the road. MakeView chooses the plain or boosted
 * prefab, takes an instance from the pool, parents it and binds the model through Init. Each Tick
 * then copies the model's lane position, distance and rotation onto the transform, and a vehicle's
 * trigger contact is forwarded to the model's controller. Returning to the pool clears Model,
 * which makes both Tick and contacts do nothing until the next Init.
 */
using pelvotro.utils;
using UnityEngine;

/// <summary>
/// A pickup on the road: follows its model (in its boosted look while the player's pickups last longer) and
/// reports the vehicle that touches it to the pickup's controller.
/// </summary>
public class PickupView : MonoBehaviour, ITickable, IPoolableGameObject
{
	public PickupModel Model { get; private set; }
	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }
	public SpriteRenderer Sprite { get; private set; }

	/// <summary>
	/// Instance id captured at Init; a contact is ignored once the bound model reports a different
	/// one.
	/// </summary>
	uint modelInstanceId = 0;

	public static PickupView MakeView(PickupModel model, GameObject parent, GameObjectPool pool, GameSessionModel gameSession)
	{
		bool boosted = model.IsTimeModifiable() && gameSession.ActiveVehicle != null && gameSession.ActiveVehicle.Buffs.PowerupTimeModifier
			&& !string.IsNullOrEmpty(model.Definition.boostedPrefab);
		string prefabName = boosted ? model.Definition.boostedPrefab : model.Definition.prefab;

		var prefab = ResourceCache.Load<GameObject>(prefabName);
		// A missing prefab yields null rather than a view, so callers must handle it.
		if (prefab == null)
		{
			Debug.LogError("FAILED to load " + prefabName);
			return null;
		}

		var pooledGO = pool.TryGet(prefab);
		if (parent)
		{
			pooledGO.transform.SetParent(parent.transform, false);
		}

		var view = pooledGO.gameObject.AddMissingComponent<PickupView>();
		view.Init(model, pool);
		return view;
	}

	protected void Start()
	{
		// Until Start runs, or when there is no sprite, Tick falls back to a scale of 100.
		Sprite = GetComponentInChildren<SpriteRenderer>();
	}

	public void Init(PickupModel model, GameObjectPool pool)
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
		transform.localScale = new Vector3(worldScale, worldScale, 1f);
		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0);
		transform.rotation = Quaternion.Euler(0f, 0f, Model.Rotation);
	}

	protected void OnTriggerEnter2D(Collider2D other)
	{
		if (Model == null || Model.InstanceId != modelInstanceId)
		{
			return;
		}

		var collision = other.transform.GetComponent<VehicleCollisionEvent>();
		if (collision == null || collision.OnlySendDodgeEvent || collision.ParentVehicle == null || !collision.ParentVehicle.ModelValid)
		{
			return;
		}

		// The contact point is the midpoint: the other at (0,100) and this at (0,200) give
		// (0,150).
		Model.Controller.CollisionEventFromView(collision.ParentVehicle.Model, Vector3.Lerp(other.transform.position, transform.position, 0.5f));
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
		Model = null;
	}

	GameObject IPoolableGameObject.gameObject { get { return this.gameObject; } }
}
