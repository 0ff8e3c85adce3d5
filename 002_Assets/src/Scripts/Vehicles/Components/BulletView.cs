/*
 * Draws a pooled projectile and turns its 2D trigger contacts with vehicles into hit events.
 * MakeView takes an instance from the pool and calls Init, which records the model's instance id.
 * Start caches the SpriteRenderer, and Tick does nothing until it exists, then copies scale,
 * position and angle from the model. On a trigger, the view places an impact and reports the hit
 * to the model's controller.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using pelvotro.pangolin.config;
using pelvotro.utils;
using debug = UnityEngine.Debug;
using pelvotro.pangolin;

public class BulletView : MonoBehaviour, ITickable, IPoolableGameObject {
	
	public ProjectileModel Model { get; private set; }
	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }
	public SpriteRenderer Sprite { get; private set; }

	public const string BulletImpactPrefab = "Sprites/Impacts/Impact";

	/// <summary>
	/// Captured at Init and compared against the model's current id on every trigger.
	/// </summary>
	uint modelInstanceId = 0;

	public static BulletView MakeView(ProjectileModel model, GameObject parent, GameObjectPool pool) {
		var prefab = ResourceCache.Load<GameObject>(model.Definition.prefab);
		if (prefab == null) {
			debug.LogError("FAILED to load "+model.Definition.prefab);
		} 
		var pooledGO = pool.TryGet(prefab);
		if (parent) {
			pooledGO.transform.SetParent(parent.transform, false);
		}
		var view = pooledGO.gameObject.GetComponent<BulletView>();
		(view as BulletView).Init(model, pool, pooledGO);

		return view;
	}

	protected void Start() {
		Sprite = GetComponent<SpriteRenderer>();
	}

	public void Init(ProjectileModel model, GameObjectPool pool, PooledGameObject pooledGO) {
		Model = model;
		modelInstanceId = model.InstanceId;
		Pool = pool;
	}

	public void Tick(float deltaTime) {
		if (!Sprite) { return; }

		if (Model.Definition == null) {
			Logger.Error(-1, "BulletView being accessed when released hash=", Model.GetHashCode());
		}

		// Scale is derived from the definition's world size and the sprite's height; x comes from
		// the runner's Position and y from its Distance.
		float worldScale = ViewManager.CalculateWorldScale(Model.Definition.worldSize, Sprite.sprite.bounds.size.y);
		transform.localScale = new Vector3(worldScale, worldScale, 1f);
		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0);
		transform.rotation = Quaternion.Euler(0f, 0f, Model.Angle);
	}

	protected void OnTriggerEnter2D(Collider2D other) {
		// If we've since been repooled, don't send this event (necessary!)
		if (Model.InstanceId != modelInstanceId) {
			return;
		} 

		var collision = other.transform.GetComponent<VehicleCollisionEvent>();
		if (collision == null || collision.OnlySendDodgeEvent) {
			return;
		}
		// compute collision point to be somewhere along the bullets trail, but closer to
		// the vehicle (since the rays have overshoot to allow for predictability)
		Vector3 bulletPos = transform.position;
		
		Vector3 otherPos = collision.ParentVehicle.Sprite.bounds.center;

		// The point lies 45 to 55 percent of the way from the vehicle's sprite centre to the
		// bullet: a vehicle at x=0 and a bullet at x=10 give x between 4.5 and 5.5.
		Vector3 point = Vector3.Lerp(otherPos, bulletPos, UnityEngine.Random.Range(0.45f, 0.55f));

		SpawnImpact(collision.ParentVehicle, point);

		// The controller hears of the hit even when SpawnImpact skipped the effect for a same-team
		// vehicle.
		Model.Controller.CollisionEventFromView(collision.ParentVehicle.Model, point);
	}

	void SpawnImpact(VehicleView otherVehicle, Vector3 point) {
		if (otherVehicle == null || otherVehicle.Model == null || Model == null) { return; }

		// Impacts appear only against vehicles on another team, taken from the bullet's own pool
		// and turned to the bullet's rotation.
		if (otherVehicle.Model.Team != Model.Team) {

			var impactPrefabGO = ResourceCache.Load<GameObject>(BulletImpactPrefab);
			if (impactPrefabGO != null && impactPrefabGO.gameObject != null) {
				var instance = Pool.TryGet(impactPrefabGO.gameObject);
				if (instance != null) {
					instance.transform.position = point;
					instance.transform.rotation = transform.rotation;
				}
			}
		}
	}

	public void OnPoolAwake() {
		if (PooledObject == null) {
			PooledObject = this.GetComponent<PooledGameObject>();
		}
	}

	public void OnPoolSleep() {
	}

	GameObject IPoolableGameObject.gameObject { get { return this.gameObject; } }
}
