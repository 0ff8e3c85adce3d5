/*
 * Runs the player's vehicle each tick: it fires hardpoint and drone weapons while input Go is
 * held, places the vehicle from the input or a fixed position along its handling direction,
 * updates mission tags and adds to the session's travelled distance. Init subscribes to three
 * session events and CleanUp removes the same three, so the two must stay paired. Those events
 * drive IsActive: a base vehicle starts inactive, turns active when it passes a road chunk of its
 * home zone, and goes inactive whenever a transformation spawns. While inactive, Tick stops after
 * the base tick, and collisions and dodges stop after the base handling.
 */
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using L = UnityEngine.Mathf;
using UnityEngine;

public class PlayerVehicleController : BaseVehicleController {
	/// <summary>
	/// SmoothDamp velocity for the Fixed handling case in either direction; a template uses only
	/// one direction.
	/// </summary>
	private float handlingVelocity;
	private float handlingDistance;
	/// <summary>
	/// SmoothDamp velocity for Input handling when handlingDelay is not zero.
	/// </summary>
	private float positionVelocity;
	/// <summary>
	/// Starts at -1 so the first playing tick sees a changed count and writes the drone tags.
	/// </summary>
	private int lastDroneCount = -1;

	public PlayerVehicleController(IInputController playerInput) {
		this.PlayerInput = playerInput;
	}

	public IInputController PlayerInput { get; private set; }

	public override void Init(GameSessionModel gameSession, VehicleModel vehicle) {
		base.Init(gameSession, vehicle);

		this.GameSession.WorldBuilderStrategy.OnRoadChunkPassed.AddListener(this.OnRoadChunkPassed);
		this.GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(this.OnZoneChanged);

		this.GameSession.OnTransformationSpawned.AddListener(this.OnTransformationSpawned);

		// A base vehicle waits inactive with no home zone until OnRoadChunkPassed assigns one; a
		// transformation with a forced zone waits for a chunk of that zone; any other
		// transformation keeps its IsActive as given.
		if (!this.Model.IsTransformation) {
			this.Model.IsActive = false;
			this.Model.HomeZoneTemplate = null;
		} else if (this.Model.IsTransformation && this.Model.Template.forcedZoneChange != null) {
			this.Model.IsActive = false;
			this.Model.HomeZoneTemplate = this.Model.Template.forcedZoneChange;
		}
	}

	public override void CleanUp() {
		base.CleanUp();

		this.GameSession.WorldBuilderStrategy.OnRoadChunkPassed.RemoveListener(this.OnRoadChunkPassed);
		this.GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(this.OnZoneChanged);

		this.GameSession.OnTransformationSpawned.RemoveListener(this.OnTransformationSpawned);
	}

	private void OnZoneChanged(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify) {
		// Only transformations follow zone changes, and only on Vehicle notifications; the
		// Obstacle notification fired by portal hits below does not move the home zone.
		if (this.Model.IsTransformation && notify == WorldBuilderStrategy.ZoneNotifyTypes.Vehicle) {
			this.Model.HomeZoneTemplate = zone;
		}
	}

	private void OnTransformationSpawned(VehicleModel model) {
		if (!this.Model.IsTransformation) {
			this.Model.IsActive = false;
		}
	}

	private void OnRoadChunkPassed(RoadChunkModel chunk) {
		// While a transformation is the active vehicle, the base vehicle ignores chunks and so
		// stays inactive.
		if (!this.Model.IsTransformation && this.GameSession.ActiveVehicle.IsTransformation) {
			return;
		}
		// A base vehicle adopts the session's current zone as home, then activates on a chunk of
		// that zone.
		if (!this.Model.IsTransformation && this.Model.HomeZoneTemplate != this.GameSession.ActiveZoneTemplate) {
			this.Model.HomeZoneTemplate = this.GameSession.ActiveZoneTemplate;
		}
		if (chunk.Zone == this.Model.HomeZoneTemplate && !this.Model.IsActive) {
			this.Model.IsActive = true;
		}
	}

	protected override void OnBuffActivated(BuffTemplate buff) {
		base.OnBuffActivated(buff);

		this.GameSession.Player.MissionTags.AddTag(buff.missionTag);
	}

	protected override void OnBuffDeactivated(BuffTemplate buff) {
		base.OnBuffDeactivated(buff);

		if (buff.screenWipe) {
			this.GameSession.ScreenWipe(this.Model, Buffs.Piercing);
		}

		this.GameSession.Player.MissionTags.RemoveTag(buff.missionTag);
	}

	public override void Tick(float deltaTime) {
		base.Tick(deltaTime);

		// Inactive vehicles, or ones without a controller, skip firing, movement, tags and
		// distance.
		if (!this.Model.IsActive || this.Model.Controller == null) {
			return;
		}

		if (this.GameSession.State == GameSessionModel.GameState.Playing && this.Model.Health.IsAlive) {
			int currentDroneCount = this.Model.GetDroneCount();
			// Tags are rewritten only when the count changes; exactly one of the three is set for
			// 0, 1 or 2 drones, and none for more.
			if (currentDroneCount != lastDroneCount) {
				this.GameSession.Player.MissionTags.SetTag(MissionTagType.NoDroneActive, currentDroneCount == 0);
				this.GameSession.Player.MissionTags.SetTag(MissionTagType.OneDroneActive, currentDroneCount == 1);
				this.GameSession.Player.MissionTags.SetTag(MissionTagType.TwoDroneActive, currentDroneCount == 2);
				lastDroneCount = currentDroneCount;
			}

			if (PlayerInput.Go && (this.Model.Template.weaponSystem != null)) {
				VehicleBodyConfig vehicleBodyConfig = Model.GetVehicleBodyConfig();

				for (int i = 0; i < this.Model.Template.weaponSystem.weaponHardpoints.Length; i++) {
					// A transformation fires every hardpoint; a base vehicle fires only hardpoints
					// whose upgrade is unlocked, at that upgrade's level.
					if (!(this.Model.IsTransformation || this.Model.IsUpgradeUnlocked(this.Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef))) {
						continue;
					}
					int weaponLevel = this.Model.GetUpgradeLevel(this.Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef);

					Buffable buff = this.Model.Template.weaponSystem.weaponHardpoints[i].affectedByBuffs ? this.Model.Buffs : null;
					// The body config may override hardpoint i; drone weapons below get no
					// override.
					WeaponSystemHardpointOverride hardpointOverride = VehicleUtil.GetHardpointOverride(vehicleBodyConfig, i);

					this.Model.Weapons.TryShoot(this.GameSession, this.Model.Template.weaponSystem.weaponHardpoints[i], this.Model.Weapons.GetWeapon(i, weaponLevel), hardpointOverride, buff, this.Model.Runner.Distance, this.Model.Runner.Position);
				}

				for (int droneIndex = 0; droneIndex < this.Model.Drones.Length; droneIndex++) {
					DroneModel drone = this.Model.Drones[droneIndex];

					// Empty drone slots are skipped; each drone fires from its own runner position
					// but uses the vehicle's buffs.
					if (drone == null) {
						continue;
					}

					for (int i = 0; i < drone.Template.weaponHardpoints.Length; i++) {
						int droneWeaponLevel = drone.GetUpgradeLevel(drone.Template.weaponHardpoints[i].upgradeRef);
						Buffable buff = drone.Template.weaponHardpoints[i].affectedByBuffs ? this.Model.Buffs : null;
						drone.Weapons.TryShoot(this.GameSession, drone.Template.weaponHardpoints[i], drone.Weapons.GetWeapon(i, droneWeaponLevel), null, buff, drone.runner.Distance, drone.runner.Position);
					}
				}
			}
		}

		if (this.Model.Template.handlingDirection == HandlingDirection.Horizontal) {
			switch (this.Model.Template.handlingType) {
				case HandlingType.Fixed: {
						this.Model.Runner.Position = L.SmoothDamp(this.Model.Runner.Position, this.Model.Template.handlingPosition, ref this.handlingVelocity, 0.25f);
					} break;
				case HandlingType.Input: {
						float position = PlayerInput.Runner.Position * this.Model.Template.handlingMultiplier;

						// A handlingDelay of 0 snaps to the scaled input; otherwise it eases,
						// using the delay as the smooth time. Example: input 100 with multiplier
						// 1.5 gives 150.
						this.Model.Runner.Position = (this.Model.Template.handlingDelay == 0) ? position : L.SmoothDamp(this.Model.Runner.Position, position, ref this.positionVelocity, this.Model.Template.handlingDelay);

						this.Model.Runner.LateralSpeed = PlayerInput.Runner.LateralSpeed;
					} break;
			}
			this.Model.Runner.Distance = L.SmoothDamp(this.Model.Runner.Distance, PlayerInput.Runner.Distance, ref handlingDistance, 0.25f);
		} else if (this.Model.Template.handlingDirection == HandlingDirection.Vertical) {
			Vector2 input = PlayerInput.Runner.Normalised;
			// Scales the normalised input around its centre 0.5, then maps it to an absolute
			// Distance. Example: x 0.75 with multiplier 2 gives 1.0, and with worldSize 800 the
			// target is 1.0 * 1600 - 400 = 1200.
			float finalInput = (((input.x - 0.5f) * this.Model.Template.handlingMultiplier) + 0.5f);

			float absolutePosition = finalInput * 1600.0f - this.Model.Template.worldSize * 0.5f;

			switch (this.Model.Template.handlingType) {
				case HandlingType.Fixed: {
						this.Model.Runner.Distance = L.SmoothDamp(this.Model.Runner.Distance, this.Model.Template.handlingPosition, ref this.handlingVelocity, 0.25f);
						this.Model.Runner.Position = 0;
					} break;
				case HandlingType.Input: {
						this.Model.Runner.Distance = (this.Model.Template.handlingDelay == 0) ? absolutePosition : L.SmoothDamp(this.Model.Runner.Distance, absolutePosition, ref this.positionVelocity, this.Model.Template.handlingDelay);
						this.Model.Runner.LateralSpeed = PlayerInput.Runner.LateralSpeed;
						// locked in x when doing vertical driving
						this.Model.Runner.Position = this.Model.Template.playerDriveDistance;
					} break;
			}
		}

		if (!this.Model.IsTransformation) {
			var tags = this.GameSession.Player.MissionTags;
			var lane = this.Model.Runner.Lane;
			// Exactly one lane tag is set for lanes -2 to 2, and none outside that range; a health
			// percentage of exactly 0.5 counts as HighHealth.
			tags.SetTag(MissionTagType.InLane01, lane == -2);
			tags.SetTag(MissionTagType.InLane02, lane == -1);
			tags.SetTag(MissionTagType.InLane03, lane == 0);
			tags.SetTag(MissionTagType.InLane04, lane == 1);
			tags.SetTag(MissionTagType.InLane05, lane == 2);
			tags.SetTag(MissionTagType.LowHealth, this.Model.Health.HealthPercentage < .5f);
			tags.SetTag(MissionTagType.HighHealth, this.Model.Health.HealthPercentage >= .5f);
		}

		float distance = this.FinalMoveSpeed * this.GameSession.FinalDifficultyModifier * deltaTime;
		this.GameSession.DistanceTravelled += distance;
		this.GameSession.DeltaTravelledAccumulator += distance;
		// The accumulator pays out to the profile stat in steps of 10 units, at most one step per
		// tick: 12.3 records 10 and leaves 2.3, while exactly 10 waits for a later tick.
		if (this.GameSession.DeltaTravelledAccumulator > 10f) {
			App.Instance.Profile.Stats.Add(StatType.DistanceTravelled, 10L);
			this.GameSession.DeltaTravelledAccumulator -= 10f;
		}
	}

	public override bool TryDestroy(float deltaTime) {
		bool destroyed = base.TryDestroy(deltaTime);
		// If the base did not destroy the vehicle but it is dead, the input timescale is reset and
		// the session destroys the model; the return value is still the base result.
		if (!destroyed && !this.Model.Health.IsAlive) {
			this.PlayerInput.CleanTimescale();
			this.GameSession.DestroyVehicleModel(this.Model);
		}
		return destroyed;
	}

	public override void HandleDodge(IDodgeable other, Vector3 position) {
		base.HandleDodge(other, position);
		if (!this.Model.IsActive) {
			return;
		}

		if (other is VehicleModel) {
			VehicleModel vehicle = other as VehicleModel;
			// Dodges are awarded only for vehicles and obstacles whose DodgedStat is not None,
			// each with its own award delay.
			if (vehicle.Template.DodgedStat != StatType.None) {
				this.GameSession.AwardDodge(vehicle, vehicle.Template.DodgedStat, vehicle.Template.DodgeAwardDelay, position);
			}
		} else if (other is ObstacleModel) {
			ObstacleModel obstacle = other as ObstacleModel;
			if (obstacle.Definition.DodgedStat != StatType.None) {
				this.GameSession.AwardDodge(obstacle, obstacle.Definition.DodgedStat, obstacle.Definition.DodgeAwardDelay, position);
			}
		}
	}

	public override void HandleCollision(ICollidable other) {
		base.HandleCollision(other);
		if (!this.Model.IsActive) {
			return;
		}

		if (other is PickupModel) {
			PickupModel pickup = other as PickupModel;
			this.CollectPickup(pickup);
		} else if (other is ObstacleModel) {
			ObstacleModel obstacle = other as ObstacleModel;
			// Obstacle damage is scaled by the obstacle's DamageModifier and uses its Piercing
			// value, then the obstacle's onHitBuff is added.
			this.Health.TakeDamage(obstacle.Definition.damage * obstacle.Buffs.DamageModifier, obstacle.GetDamageSource(), obstacle.Buffs.Piercing, 0);
			this.Buffs.AddBuff(obstacle.Definition.onHitBuff);
			if (obstacle.Definition.portalDestination != null) {
				//send notification to worldbuilder that a portal has been hit
				this.GameSession.WorldBuilderStrategy.OnZoneChanged.Fire(obstacle.Definition.portalDestination, WorldBuilderStrategy.ZoneNotifyTypes.Obstacle);
			}
			// A hit cancels any dodge award for the same obstacle or vehicle.
			if (obstacle.Definition.DodgedStat != StatType.None) {
				this.GameSession.UnawardDodge(obstacle);
			}
		} else if (other is VehicleModel) {
			VehicleModel vehicle = other as VehicleModel;
			if (vehicle.Template.DodgedStat != StatType.None) {
				this.GameSession.UnawardDodge(vehicle);
			}
		}
	}
}
