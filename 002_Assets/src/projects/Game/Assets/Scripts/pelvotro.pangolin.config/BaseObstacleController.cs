/*
 * Runs one obstacle per frame: ticks its components, lets each weapon hardpoint try to fire, and
 * moves it down the track. Once past its lock point it steers toward the active vehicle, and its
 * foreshadow marker is updated. When its health is gone, it is passed to the session for removal.
 * View collisions are forwarded to the session only for the active vehicle, while HandleCollision
 * with a vehicle kills the obstacle and may apply the vehicle's on-hit buff.
 */
using pelvotro.pangolin.config;
using UnityEngine;

public class BaseObstacleController : IObstacleController
{
    public GameSessionModel GameSession;
    public ObstacleModel Model;
    
    public Buffable Buffs { get { return Model.Buffs; } }
    public Health Health { get { return Model.Health; } }

    /// <summary>
    /// The bonus is added before the modifier scales it: speed 100, bonus 20 and modifier 0.5 give
    /// (100 + 20) * 0.5 = 60.
    /// </summary>
    public float FinalMoveSpeed { get { return (Model.Definition.movementSpeed + Buffs.SpeedBonus) * Buffs.SpeedModifier; } }

    public virtual void Init(GameSessionModel gameSession, ObstacleModel obstacle) {
      GameSession = gameSession;
      Model = obstacle;
    }

    public virtual void CleanUp() {        
    }

    public virtual void Tick(float deltaTime) {
		Model.TickComponents(deltaTime);

		// Hardpoint index i pairs with weapon slot (i, 0), and hardpoints not marked
		// affectedByBuffs fire with null buffs.
		for (int i = 0; i < Model.Definition.weaponHardpoints.Length; i++) {

			Buffable buffs = Model.Definition.weaponHardpoints[i].affectedByBuffs ? Buffs : null;

			Model.Weapons.TryShoot(
				GameSession, 
				Model.Definition.weaponHardpoints[i], 
				Model.Weapons.GetWeapon(i, 0), 
				buffs,
				Model.Runner.Distance, 
				Model.Runner.Position
				);
		}

        // Road-relative obstacles also close in at the vehicle's speed scaled by difficulty, so
        // they approach faster as the vehicle speeds up.
        if(Model.Definition.speedRelativeToRoad) {
            Model.Runner.Distance -= (FinalMoveSpeed + GameSession.ActiveVehicle.FinalMoveSpeed*GameSession.FinalDifficultyModifier) * deltaTime;
        } else {
            Model.Runner.Distance -= FinalMoveSpeed * deltaTime;
        }

        // Following starts only when the distance is at or past the foreshadow distance plus
        // lockOffset. It reads the foreshadow distance left from the previous tick, because the
        // foreshadow is updated further down.
        if (Model.FollowSpeed > 0 && Model.Runner.Distance >= Model.ForeshadowRunner.Distance + Model.Definition.lockOffset) {
            Model.Runner.Position = Mathf.MoveTowards(Model.Runner.Position, GameSession.ActiveVehicle.Runner.Position, Model.FollowSpeed * deltaTime);
        }

        switch (Model.Definition.foreshadowType) {
            // A Screen foreshadow stays at a fixed distance, while a World foreshadow travels with
            // the obstacle at a set offset; both track its position.
            case ForeshadowType.Screen: {
                Model.ForeshadowRunner.Distance = Model.Definition.foreshadowOffset;
                Model.ForeshadowRunner.Position = Model.Runner.Position;
                break;
            }
            case ForeshadowType.World: {
                Model.ForeshadowRunner.Distance = Model.Runner.Distance + Model.Definition.foreshadowOffset;
                Model.ForeshadowRunner.Position = Model.Runner.Position;
                break;
            }
        }

		if (!Model.Health.IsAlive) {
	      GameSession.DestroyObstacleModel(Model);
		}
    }

    public virtual void CollisionEventFromView(VehicleModel otherVehicle, Vector3 point) {
        if(otherVehicle == GameSession.ActiveVehicle) {
            GameSession.CollisionObstacleHitsVehicle(Model, otherVehicle, point);
        }
    }

    public virtual void HandleCollision(ICollidable other) {
        if (other is VehicleModel) {
            var vehicle = other as VehicleModel;
            // Any vehicle contact kills the obstacle outright, passing the vehicle's damage source
            // and piercing.
            Health.Kill(vehicle.GetDamageSource(), vehicle.Buffs.Piercing);
			if (vehicle.Template.weaponSystem != null) {
				Buffs.AddBuff(vehicle.Template.weaponSystem.onHitBuff);
			}
        }
    }
}
