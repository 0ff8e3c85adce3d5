/*
 * Shows a vehicle's armor as a row of section sprites. MakeView resolves the model's current armor
 * prefab, takes an instance from the pool, parents it and calls Init, which switches on as many
 * sections as the armor upgrade level allows.
 */
using pelvotro.utils;
using UnityEngine;

public class ArmorView : MonoBehaviour, IPoolableGameObject {

	public VehicleModel Model { get; private set; }
	public GameObjectPool Pool { get; private set; }
	public PooledGameObject PooledObject { get; private set; }

	public ArmorSection[] ArmorSections;

	public void OnPoolAwake() {
		if (PooledObject == null) {
			PooledObject = this.GetComponent<PooledGameObject>();
		}
	}

	public void OnPoolSleep() {
	}

	public static ArmorView MakeView(VehicleModel model, GameObject parent, GameObjectPool pool) {
		var modelPrefab = model.GetCurrentArmorPrefabPath();
		var viewPrefab = ResourceCache.Load<ArmorView>(modelPrefab);
		// A missing prefab returns null, and an empty path counts as no armor, so nothing is
		// logged for it.
		if (viewPrefab == null) {
			if (!string.IsNullOrEmpty(modelPrefab)) {
				Logger.ErrorCh("View", -1, "Failed to load", modelPrefab);
			}
			return null;
		}
		var pooledGO = pool.TryGet(viewPrefab.gameObject);
		pooledGO.transform.SetParent(parent.transform, false);
		var view = pooledGO.gameObject.GetComponent<ArmorView>();
		(view as ArmorView).Init(model, pool);
		return view;
	}

	void Init(VehicleModel model, GameObjectPool pool) {
		Model = model;
		Pool = pool;

		transform.localPosition = Vector2.zero;

		// see Model.CurrentHealth for why its +2 and not +1
		int health = model.GetUpgradeLevel(Model.Template.levelSystem.armorUpgrade) + 2;

		for (int l = 0; l < ArmorSections.Length; l++) {
			ArmorSections[l].SpriteRenderer.enabled = false;
		}

		// Sections fill in up to four passes, and only the last pass to reach a segment sets its
		// sprite. With 3 sections and health 5, segment 2 gets Levels[0] and segments 0 and 1 get
		// Levels[1].
		for (int level = 0, health_segment = 0; level < 4 && health_segment < health; level++) {
			for (int segment = 0; segment < ArmorSections.Length && health_segment < health; health_segment++, segment++) {
				ArmorSections[segment].SpriteRenderer.enabled = true;
				if (health_segment + ArmorSections.Length >= health) {
					ArmorSections[segment].SpriteRenderer.sprite = ArmorSections[segment].Levels[level];
				}
			}
		}
	}

	GameObject IPoolableGameObject.gameObject { get { return this.gameObject; } }
}
