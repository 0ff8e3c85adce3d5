/*
 * Steers and moves one pooled projectile per tick and retires it through the game session.
 * InitModel supplies the player input, and Init binds a session and a projectile model. Tick turns
 * Model.Direction according to Model.TargetType and advances the runner, and TryDestroy ends the
 * projectile once its Duration passes 2.5 seconds. CollisionEventFromView forwards enemy vehicles
 * not yet hit to the session, and OnCollision records each hit and destroys the projectile when
 * its allowed hit count is reached. PoolReset clears the references and steering state so a reused
 * instance starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using UnityEngine;
using IEventBus = pelvotro.eventbus.IEventBus;

public class ProjectileController : IPoolableModel, IController, ICollidable, IIdentifiable, ITickableDestroyable, ITickable {
	public GameSessionModel GameSession;
	public ProjectileModel Model;

	public IInputController PlayerInput { get; private set; }
	public VehicleModel TargetModel { get; private set; }

	/// <summary>
	/// SmoothDamp velocity shared by every steering branch; PoolReset clears it so a reused
	/// projectile does not carry the previous turn rate.
	/// </summary>
	private Vector3 directionVelocity;
	/// <summary>
	/// Instance ids of targets already hit, filled by OnCollision and checked by
	/// CollisionEventFromView so one target is not hit twice.
	/// </summary>
	private List<uint> registeredHitTargets = new List<uint>();

	public uint InstanceId { get; set; }

	public ProjectileController() {}

	public void InitModel(IInputController playerInput) {
		this.PlayerInput = playerInput;
	}

	public void PoolReset() {
		this.GameSession = null;
		this.Model = null;
		this.PlayerInput = null;
		this.TargetModel = null;
		directionVelocity = Vector3.zero;
		registeredHitTargets.Clear();
	}

	public void Init(GameSessionModel gameSession, ProjectileModel bullet) {
		this.GameSession = gameSession;
		this.Model = bullet;
	}

	public virtual void CleanUp() {
		registeredHitTargets.Clear();
	}

	public void Tick(float deltaTime) {
		// Drops a dead target so the homing cases below pick a new one in this same tick.
		if (TargetModel != null && !TargetModel.Health.IsAlive) {
			TargetModel = null;
		}
		switch(this.Model.TargetType) {
			case TargetType.Fixed:
				break;
			case TargetType.Input: {
					// The forward component is half the speed, up for the player team and down
					// otherwise; x is then replaced by the lateral gap to the input position.
					// Example: speed 400, input at 100 and projectile at 40 give (60, 200),
					// normalised to about (0.29, 0.96).
					Vector3 targetPosition = this.Model.Definition.speed * 0.5f * ((this.Model.Team == Teams.Player) ? Vector3.up : -Vector3.up);

					targetPosition.x = PlayerInput.Runner.Position - this.Model.Runner.Position;

					this.Model.Direction = Vector3.SmoothDamp(this.Model.Direction, targetPosition.normalized, ref directionVelocity, 0.15f);

					// Angle in degrees from atan2(-x, y): straight up (0, 1) gives 0 and (1, 0)
					// gives -90.
					this.Model.Angle = Mathf.Rad2Deg * Mathf.Atan2(-this.Model.Direction.x, this.Model.Direction.y);

				} break;
			case TargetType.HomingNearest:
				// Homing cases only choose a target here; the steering happens after the switch.
				if (TargetModel == null) {
					TargetModel = FindNearestTarget();
				}
				break;
			case TargetType.HomingFurthest:
				if (TargetModel == null) {
					TargetModel = FindFurthestTarget();
				}
				break;
			case TargetType.HomingRandom:
				if (TargetModel == null) {
					TargetModel = FindRandomTarget();
				}
				break;
			case TargetType.Random: {
					Vector3 targetPosition = this.Model.Definition.speed * 0.5f * ((this.Model.Team == Teams.Player) ? Vector3.up : -Vector3.up);

					// Lateral aim point from the model's RandomNumber, e.g. 0.4 * 935 * 0.5 = 187.
					float position = this.Model.RandomNumber * 935f * 0.5f;

					targetPosition.x = position - this.Model.Runner.Position;
					
					this.Model.Direction = Vector3.SmoothDamp(this.Model.Direction, targetPosition.normalized, ref directionVelocity, 0.15f);

					this.Model.Angle = Mathf.Rad2Deg * Mathf.Atan2(-this.Model.Direction.x, this.Model.Direction.y);
				} break;
		}
		

		// Steers toward a live target on both axes, with Position as x and Distance as y.
		if (TargetModel != null && TargetModel.Health.IsAlive) {
			Vector3 targetPosition = Vector3.zero;
			targetPosition.x = TargetModel.Runner.Position - this.Model.Runner.Position;
			targetPosition.y = TargetModel.Runner.Distance - this.Model.Runner.Distance;

			this.Model.Direction = Vector3.SmoothDamp(this.Model.Direction, targetPosition.normalized, ref directionVelocity, 0.15f);

			this.Model.Angle = Mathf.Rad2Deg * Mathf.Atan2(-this.Model.Direction.x, this.Model.Direction.y);
		}

		this.Model.Runner.Position += this.Model.Direction.x * this.Model.Definition.speed * deltaTime;
		this.Model.Runner.Distance += this.Model.Direction.y * this.Model.Definition.speed * deltaTime;

		this.Model.Duration += deltaTime;
	}

	public bool TryDestroy(float deltaTime) {
		if (this.Model.Duration > 2.5f) {
			this.GameSession.DestroyProjectileModel(this.Model, true);
			return true;
		}
		return false;
	}
	
	VehicleModel FindNearestTarget() {
		VehicleModel nearestTarget = null;
		float nearestDistance = float.MaxValue;
		
		foreach (var target in this.GameSession.Vehicles) {
			if (target.Team != this.Model.Team) {
				// Squared distance keeps the ordering without a square root; on a tie the first
				// vehicle in the list wins.
				float distance = (target.Runner.Location - this.Model.Runner.Location).sqrMagnitude;
				
				if (distance < nearestDistance) {
					nearestDistance = distance;
					nearestTarget = target;
				}
			}
		}

		return nearestTarget;
	}	
	
	VehicleModel FindFurthestTarget() {
		VehicleModel nearestTarget = null;
		float nearestDistance = -1f;
		
		foreach (var target in this.GameSession.Vehicles) {
			if (target.Team != this.Model.Team) {
				float distance = (target.Runner.Location - this.Model.Runner.Location).sqrMagnitude;
				
				if (distance > nearestDistance) {
					nearestDistance = distance;
					nearestTarget = target;
				}
			}
		}

		return nearestTarget;
	}

	VehicleModel FindRandomTarget()
	{
		var allOppositeTeamVehicles = this.GameSession.Vehicles.FindAll(s => s.Team != this.Model.Team );

		if (allOppositeTeamVehicles.Count == 0)
		{
			return null;
		}

		// Range with int arguments excludes the upper bound, so the index stays inside the list.
		return allOppositeTeamVehicles[UnityEngine.Random.Range( 0, allOppositeTeamVehicles.Count)];
	}
	
	public virtual void CollisionEventFromView(VehicleModel vehicle, Vector3 point) {
		if (vehicle == null || vehicle.Team == this.Model.Team) {
			return;
		}

		// Ignore already hit targets as the projectile effectively exists for some time after the first time it hits.
		if (registeredHitTargets.Contains(vehicle.InstanceId)) {
			return;
		}

		GameSession.CollisionBulletHitsVehicle(this.Model, vehicle, point);
	}

	public DamageSource GetDamageSource() {
		// The id is null when there is no model or no weapon.
		return new DamageSource { type = "projectile", id = this.Model != null && Model.Weapon != null ? Model.Weapon.id : null };
	}

	public void OnCollision(ICollidable other) {
		registeredHitTargets.Add(other.InstanceId);
		this.Model.HitsRegistered++;
		// An allowedHits of -1 means unlimited; with 2, the second recorded hit destroys the
		// projectile.
		if (this.Model.Definition.allowedHits != -1 && this.Model.HitsRegistered >= this.Model.Definition.allowedHits) {
			this.GameSession.DestroyProjectileModel(this.Model, true);
		}
	}
}
