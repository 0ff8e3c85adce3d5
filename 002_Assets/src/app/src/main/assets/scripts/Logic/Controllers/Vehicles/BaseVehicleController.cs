/*
 * Advances one race vehicle each tick and settles what happens to it. Init binds a session and a
 * vehicle model and subscribes to the model's buff events, which CleanUp removes again, so the two
 * calls go in pairs. Tick runs the model's components for every vehicle; only living non-player
 * vehicles then move and fire. TryDestroy removes expired transformations and dead or departed AI
 * vehicles. Collisions become damage, and pickups become resources, buffs, transformations and
 * drones.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;

/// <summary>
/// Drives a vehicle of the race. Used as it is for AI vehicles: they drive down the road (or through their move
/// sequence), fire their weapons and leave the race when killed or past the bottom of the screen. The player's
/// controllers build on it; for them it ticks the vehicle's parts, takes hits and collects pickups.
/// </summary>
public class BaseVehicleController : IVehicleController
{
	public GameSessionModel GameSession { get; private set; }
	public VehicleModel Model { get; private set; }

	public Buffable Buffs => Model.Buffs;
	public Health Health => Model.Health;
	public float FinalMoveSpeed => Model.FinalMoveSpeed;

	private Action<BuffTemplate> buffActivated;
	private Action<BuffTemplate> buffDeactivated;

	private int moveIndex = -1;
	private float moveTimer;
	private Vector2 moveFrom;

	/// <summary>
	/// The handlers are made into delegates once, so Init and CleanUp pass the same delegate
	/// objects.
	/// </summary>
	public BaseVehicleController()
	{
		buffActivated = OnBuffActivated;
		buffDeactivated = OnBuffDeactivated;
	}

	public virtual void Init(GameSessionModel gameSession, VehicleModel vehicle)
	{
		GameSession = gameSession;
		Model = vehicle;

		Model.Buffs.OnBuffActivatedEvent.AddListener(buffActivated);
		Model.Buffs.OnBuffDeactivatedEvent.AddListener(buffDeactivated);
	}

	public virtual void CleanUp()
	{
		Model.Buffs.OnBuffActivatedEvent.RemoveListener(buffActivated);
		Model.Buffs.OnBuffDeactivatedEvent.RemoveListener(buffDeactivated);
	}

	protected virtual void OnBuffActivated(BuffTemplate buff)
	{
	}

	protected virtual void OnBuffDeactivated(BuffTemplate buff)
	{
	}

	public virtual void Tick(float deltaTime)
	{
		Model.TickComponents(deltaTime);

		// A temporary transformation loses lifetime only while it is active; TryDestroy removes it
		// once Duration reaches zero.
		if (Model.IsTransformation && !Model.Template.permanent && Model.IsActive)
		{
			Model.Duration -= deltaTime;
		}

		// Player vehicles and dead ones stop here, so this controller never moves or fires them.
		if (Model.IsPlayer || !Model.Health.IsAlive)
		{
			return;
		}

		float position = Model.Runner.Position;
		MoveSequenceTemplate sequence = Model.Template.moveSequence;
		// A sequence starts once the vehicle comes within activationDistance. After that moveIndex
		// stays non-negative, so the sequence keeps running whatever the distance.
		if (sequence != null && sequence.moves.Length > 0 && (moveIndex >= 0 || Model.Runner.Distance <= sequence.activationDistance))
		{
			FollowMoveSequence(sequence, deltaTime);
		}
		else
		{
			// Without a sequence the vehicle slides down the road by speed times difficulty times
			// deltaTime, e.g. 100 * 1.5 * 0.02 = 3 units this frame.
			Model.Runner.Distance -= FinalMoveSpeed * GameSession.FinalDifficultyModifier * deltaTime;
		}
		// This is the old position minus the new one for this frame, not divided by deltaTime.
		Model.Runner.LateralSpeed = position - Model.Runner.Position;

		if (Model.Template.weaponSystem != null)
		{
			WeaponHardpointItem[] hardpoints = Model.Template.weaponSystem.weaponHardpoints;
			for (int i = 0; i < hardpoints.Length; i++)
			{
				// Only hardpoints marked affectedByBuffs pass the vehicle's buffs to TryShoot; the
				// others shoot without them.
				Buffable buffs = hardpoints[i].affectedByBuffs ? Buffs : null;
				Model.Weapons.TryShoot(GameSession, hardpoints[i], Model.Weapons.GetWeapon(i, 0), null, buffs, Model.Runner.Distance, Model.Runner.Position);
			}
		}
	}

	private void FollowMoveSequence(MoveSequenceTemplate sequence, float deltaTime)
	{
		if (moveIndex < 0)
		{
			moveIndex = 0;
			moveTimer = 0;
			moveFrom = Model.Runner.Location;
		}

		MoveSequenceItem move = sequence.moves[moveIndex];
		moveTimer += deltaTime;

		// t runs from 0 to 1 over travelDuration, and a zero travelDuration jumps straight to the
		// target. With travelDuration 2 and moveTimer 0.5, t is 0.25, a quarter of the way from
		// moveFrom.
		float t = move.travelDuration > 0 ? Mathf.Clamp01(moveTimer / move.travelDuration) : 1f;
		Model.Runner.Position = Mathf.Lerp(moveFrom.x, move.position, t);
		Model.Runner.Distance = Mathf.Lerp(moveFrom.y, move.distance, t);

		// After travel plus stay, the next move starts from where the vehicle is now. The index
		// wraps, so the sequence repeats from its first move.
		if (moveTimer >= move.travelDuration + move.stayDuration)
		{
			moveIndex = (moveIndex + 1) % sequence.moves.Length;
			moveTimer = 0;
			moveFrom = Model.Runner.Location;
		}
	}

	public virtual bool TryDestroy(float deltaTime)
	{
		// This check comes before the player check, so an expired temporary transformation is
		// removed even when it belongs to the player.
		if (Model.IsTransformation && !Model.Template.permanent && Model.Duration <= 0)
		{
			GameSession.DestroyVehicleModel(Model);
			return true;
		}

		if (Model.IsPlayer)
		{
			return false;
		}

		// A non-player vehicle leaves when it is dead, when it is more than its worldSize below
		// zero, or when it is above twice the virtual screen height.
		if (!Model.Health.IsAlive || Model.Runner.Distance < -Model.Template.worldSize || Model.Runner.Distance > GameConstants.VirtualScreenHeight * 2f)
		{
			GameSession.DestroyVehicleModel(Model);
			return true;
		}

		return false;
	}

	public void CollisionEventFromView(VehicleModel otherVehicle, Vector3 point)
	{
		// A null vehicle or one of the same team is ignored.
		if (otherVehicle != null && otherVehicle.Team != Model.Team)
		{
			Model.OnCollision(otherVehicle);
		}
	}

	public virtual void HandleCollision(ICollidable other)
	{
		if (other is ProjectileModel)
		{
			ProjectileModel projectile = other as ProjectileModel;
			TakeHit(projectile.Weapon, projectile.Definition.damage, projectile.Buffs, projectile.GetDamageSource());
			Buffs.AddBuff(projectile.Definition.onHitBuff);
		}
		else if (other is WeaponSystem.LaserBeamShot)
		{
			WeaponSystem.LaserBeamShot laser = other as WeaponSystem.LaserBeamShot;
			TakeHit(laser.WeaponTemplate, 0, laser.WeaponBuffs, laser.GetDamageSource());
		}
		else if (other is VehicleModel)
		{
			VehicleModel vehicle = other as VehicleModel;
			Health.TakeDamage(vehicle.Template.collisionDamage * vehicle.Buffs.DamageModifier, vehicle.GetDamageSource(), vehicle.Buffs.Piercing, vehicle.Buffs.DamageBonus);
			if (Model.IsPlayer)
			{
				GameSession.Player.Stats.Add(StatType.VehiclesCollided);
			}
		}
	}

	private void TakeHit(WeaponTemplate weapon, int projectileDamage, Buffable buffs, DamageSource source)
	{
		// The weapon's base damage plus the projectile's damage is scaled by the shooter's
		// DamageModifier: base 10, projectile 5 and modifier 1.2 give 18. Lasers pass 0 projectile
		// damage, so only their weapon's base counts.
		float damage = ((weapon != null ? weapon.baseDamage : 0) + projectileDamage) * (buffs != null ? buffs.DamageModifier : 1f);
		Health.TakeDamage(damage, source, buffs != null && buffs.Piercing, buffs != null ? buffs.DamageBonus : 0);
	}

	public virtual void HandleDodge(IDodgeable other, Vector3 position)
	{
	}

	public void CollectPickup(PickupModel pickup)
	{
		CollectPickup(pickup.Definition);

		GameSession.Player.Stats.Add(StatType.PickupsCollected);
		if (pickup.Definition.stat != StatType.None)
		{
			GameSession.Player.Stats.Add(pickup.Definition.stat);
		}
	}

	/// <summary>
	/// Applies what a pickup gives at the player's upgrade level of it: resources for the race, a buff, a
	/// transformation, a drone.
	/// </summary>
	public void CollectPickup(PickupTemplate pickup)
	{
		if (pickup == null || pickup.pickupLevels.Length == 0)
		{
			return;
		}

		// The upgrade level is clamped into the pickup's level table, so a level past the end uses
		// the last entry and a negative one uses the first.
		int level = Mathf.Clamp(GameSession.Player.GetUpgradeLevel(pickup.upgradeRef), 0, pickup.pickupLevels.Length - 1);
		PickupProgressionItem item = pickup.pickupLevels[level];

		if (item.resource != null)
		{
			// Xp is scaled by XPModifier and SoftCurrency1 by CashModifier before the currency is
			// swapped, and the result is rounded: 10 cash at 1.3 gives 13.
			float modifier = item.resource.type == ResourceType.Xp ? Buffs.XPModifier : item.resource.type == ResourceType.SoftCurrency1 ? Buffs.CashModifier : 1f;
			// A race's settings name the soft currency it pays in (a holiday's planks).
			ResourceType type = item.resource.type == ResourceType.SoftCurrency1 && GameSession.Settings != null ? GameSession.Settings.SoftCurrencyResource : item.resource.type;
			GameSession.SessionResources.Add(type, Mathf.RoundToInt(item.resource.amount * modifier), RewardTerminal.RacePickup);
		}

		Buffs.AddBuff(item.buff);

		VehicleTemplate transformation = item.transformation;
		if (transformation == null && item.randomOwnedTransformation)
		{
			// With no transformation set, randomOwnedTransformation picks uniformly among those
			// the garage holds; when none are owned, nothing spawns.
			VehicleTemplate[] owned = ArrayUtils.FindAll(GameConfigHandler.Instance.Data.TransformationVehicleDatabase, t => GameSession.Player.Garage.GetVehicleTO(t) != null);
			transformation = owned.Length > 0 ? owned[UnityEngine.Random.Range(0, owned.Length)] : null;
		}
		if (transformation != null)
		{
			GameSession.SpawnTransformation(transformation);
		}

		DroneProfileTO drone = item.randomOwnedDrone ? GameSession.Player.Garage.GetRandomDrone() : GameSession.Player.Garage.GetDrone(item.drone);
		if (drone != null)
		{
			GameSession.CreateDroneModel(drone, Model);
		}
	}
}
