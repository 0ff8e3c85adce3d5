/*
 * Builds and drives the on-screen drone. MakeView instantiates the prefab directly rather than
 * from the pool, ensures a DroneView component and runs Init. It then creates a weapon view for
 * each hardpoint whose weapon exists at the current upgrade level. Init sizes, mirrors and colours
 * the sprite, creates the charge tracker and subscribes to the model's active flag; OnDestroy
 * unsubscribes and hides the tracker. Tick advances the weapons, follows the model's runner and
 * pushes charge progress into the tracker's bar.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.unityui;
using pelvotro.utils;
using UnityEngine;
using DebugVehicleMode = VehicleDebugUI.VehicleModes;

public class DroneView : MonoBehaviour, ITickable {
	public DroneModel Model { get; private set; }
	public GameObjectPool Pool { get; private set; }

	public SpriteRenderer Sprite { get; private set; }

	List<WeaponView> Weapons = new List<WeaponView>();

	public static DroneView MakeView(DroneModel model, GameObject parent, GameObjectPool pool) {
		var prefab = ResourceCache.Load<GameObject>(model.Template.prefab);

		if (prefab == null) {
			Debug.LogError("FAILED to load " + model.Template.prefab);
		}

		var go = GameObject.Instantiate(prefab);
		if (parent) {
			go.transform.SetParent(parent.transform, false);
		}

		var view = go.AddMissingComponent<DroneView>();

		view.Init(model, pool);

		for (int i = 0; i < model.Template.weaponHardpoints.Length; ++i) {
			// Each hardpoint's weapon is chosen by the upgrade level of that hardpoint's own
			// upgrade reference.
			int level = model.GetUpgradeLevel(model.Template.weaponHardpoints[i].upgradeRef);
			var weapon = model.Weapons.GetWeapon(i, level);
			if (weapon != null) {
				var weaponView = WeaponView.MakeView(
					model.Weapons,
					model.Template.weaponHardpoints[i],
					null,
					weapon,
					go,
					pool);
				if (weaponView != null) {
					view.Weapons.Add(weaponView);
				}
			}
		}

		return view;
	}

	public void Init(DroneModel model, GameObjectPool pool) {
		Model = model;
		Pool = pool;

		Sprite = GetComponent<SpriteRenderer>();

		// Either early return skips the trackers, scaling, colours and the active-state listener.
		if (Model.Template == null) {
			Logger.ErrorCh("config", -1, "Missing drone template");
			return;
		}

		if (Sprite == null || Sprite.sprite == null) {
			Logger.ErrorCh("asset", -1, "Missing drone sprite for template ", Model.Template.id);
			return;
		}

		InitTrackers();

		float size = ViewManager.CalculateWorldScale(Model.Template.worldSize, Sprite.sprite.bounds.size.y);
		// Odd drone slots get a negative x scale, so slot 1 is mirrored and slot 2 is not.
		transform.localScale = new Vector3(
			size * ((Model.DroneSlot % 2 != 0) ? -1 : 1), 
			size, 
			1f
		);
		
		IPlayerGarage garage = Model.GameSession.Player.Garage;
		int sleeveLevel = garage.GetUpgradeLevel(Model.Definition, Model.Template.upgradeOptions[0].upgradeType);
		int maxLevel = Mathf.Max(new int[] { sleeveLevel });
		// The colour index is a tenth of the sleeve upgrade level, clamped to the palette, so
		// level 25 picks colour 2, or the last colour if fewer exist.
		int colorProgress = Mathf.Clamp(maxLevel / 10, 0, Model.Template.colors.Length - 1);

		VehicleSpriteUtil.SetupColours(Sprite, Model.Template.colors[colorProgress]);

		Model.OnActiveChanged.AddListener(OnActiveChanged);
	}

	private pelvotro.unityui.SAUIWorldTracker DroneChargeTracker;
	private ProgressBar DroneChargeProgress;

	void InitTrackers() {
		if (Model.Template.droneChargeSystem == null) {
			return;
		}


		// The tracker is created once in the UI underlay and follows this transform;
		// UpdateTrackers writes charge progress into its child ProgressBar.
		if (DroneChargeTracker == null) {
			var prefab = ResourceCache.Load<SAUIWorldTracker>("UIPrefabs/DroneChargeTracker");
			DroneChargeTracker = App.Instance.RootUI.AddPrefabToUnderlay(prefab);
			DroneChargeTracker.Track(transform, Vector2.zero, Vector3.zero);
			DroneChargeProgress = DroneChargeTracker.GetComponentInChildren<ProgressBar>();
		}

		if (DroneChargeTracker != null) {
			DroneChargeTracker.gameObject.SetActive(Model.Template.droneChargeSystem != null);
		}
	}

	/// <summary>
	/// Shows or hides the tracker along with the drone, because the tracker sits in the UI
	/// underlay, outside this hierarchy.
	/// </summary>
	void OnActiveChanged(bool active) {
		gameObject.SetActive(active);
		if (DroneChargeTracker != null) {
			DroneChargeTracker.gameObject.SetActive(active);
		}
	}

	protected void OnDestroy() {
		Model.OnActiveChanged.RemoveListener(OnActiveChanged);

		if (DroneChargeTracker != null) {
			DroneChargeTracker.gameObject.SetActive(false);
		}
	}

	public void Tick(float deltaTime) {
		for ( int i = 0; i < Weapons.Count; i++ )
		{
			Weapons[ i ].Tick( deltaTime );
		}

		transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0);

		UpdateTrackers();
	}

	void UpdateTrackers() {
		if (Model.Template.droneChargeSystem == null) {
			return;
		}

		if (DroneChargeProgress != null) {
			DroneChargeProgress.Value = Model.Charger.Progress;
		}
	}

	/// <summary>
	/// The explosion is placed before the object is destroyed, while its position is still valid.
	/// </summary>
	public void Destroy() {
		Explode();
		GameObject.Destroy(gameObject);
	}

	private void Explode() {
		var explosionPrefab = ResourceCache.Load<GameObject>( Model.Template.explosionPrefab );
		if (explosionPrefab) {
			var exp = Pool.TryGet(explosionPrefab);
			if (exp) {
				exp.transform.position = transform.position;
			}
		}
	}
}
