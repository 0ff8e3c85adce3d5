/*
 * Runs one obstacle on the road each frame. It fires each weapon hardpoint, moves the obstacle
 * toward the player, can steer it sideways to follow the active vehicle, and places its foreshadow
 * marker. Movement speed comes from the obstacle's own buffs and, optionally, the active vehicle's
 * speed scaled by difficulty. Collisions with a vehicle kill the obstacle and can buff it;
 * TryDestroy then hands a dead obstacle back to the session.
 */
using pelvotro.pangolin.config;
using UnityEngine;

public class ObstacleController : IController, IPoolableModel, ITickableDestroyable, ITickable, IIdentifiable
{
    public GameSessionModel GameSession;
    public ObstacleModel Model;

    public Buffable Buffs
    {
        get
        {
            return Model.Buffs;
        }
    }

    public Health Health
    {
        get
        {
            return Model.Health;
        }
    }

    /// <summary>
    /// For example, a base speed of 4, a bonus of 1 and a modifier of 0.5 give 2.5.
    /// </summary>
    public float FinalMoveSpeed => (Model.Definition.movementSpeed + Buffs.SpeedBonus) * Buffs.SpeedModifier;

    public virtual void Init(GameSessionModel gameSession, ObstacleModel obstacle)
    {
        GameSession = gameSession;
        Model = obstacle;
    }

    public virtual void CleanUp()
    {
    }

    public uint InstanceId { get; set; }

    public void PoolReset()
    {
        GameSession = null;
        Model = null;
    }

    public virtual void Tick(float deltaTime)
    {
        Model.TickComponents(deltaTime);

        for (int w = 0; w < Model.Definition.weaponHardpoints.Length; w++)
        {
            // Only hardpoints flagged as affected by buffs receive the obstacle's buffs; each
            // hardpoint uses weapon slot w at index 0.
            var buffable = Model.Definition.weaponHardpoints[w].affectedByBuffs ? Buffs : null;
            Model.Weapons.TryShoot(GameSession, Model.Definition.weaponHardpoints[w], Model.Weapons.GetWeapon(w, 0), null, buffable, Model.Runner.Distance, Model.Runner.Position);
        }

        // Distance decreases, so the obstacle closes in. For example, an own speed of 2, a vehicle
        // speed of 10 and a difficulty of 1.5 close the gap by 17 per second.
        if (Model.Definition.speedRelativeToRoad)
            Model.Runner.Distance -= (FinalMoveSpeed + GameSession.ActiveVehicle.FinalMoveSpeed * GameSession.FinalDifficultyModifier) * deltaTime;
        else
            Model.Runner.Distance -= FinalMoveSpeed * deltaTime;

        // Lateral tracking runs only while the obstacle is at or beyond its foreshadow distance
        // plus lockOffset. The foreshadow distance here is the one set on the previous Tick,
        // because it is updated below.
        if (Model.FollowSpeed > 0 && Model.Runner.Distance >= Model.ForeshadowRunner.Distance + Model.Definition.lockOffset)
        {
            Model.Runner.Position = Mathf.MoveTowards(Model.Runner.Position, GameSession.ActiveVehicle.Runner.Position, Model.FollowSpeed * deltaTime);
        }

        switch (Model.Definition.foreshadowType)
        {
            // Screen foreshadow stays at a fixed distance, while World foreshadow stays a fixed
            // offset from the obstacle. Both copy the obstacle's lateral position.
            case ForeshadowType.Screen:
                Model.ForeshadowRunner.Distance = Model.Definition.foreshadowOffset;
                Model.ForeshadowRunner.Position = Model.Runner.Position;
                break;
            case ForeshadowType.World:
                Model.ForeshadowRunner.Distance = Model.Runner.Distance + Model.Definition.foreshadowOffset;
                Model.ForeshadowRunner.Position = Model.Runner.Position;
                break;
        }
    }

    bool ITickableDestroyable.TryDestroy(float deltaTime)
    {
        if (!Model.Health.IsAlive)
        {
            GameSession.DestroyObstacleModel(Model);
            return true;
        }

        return false;
    }

    public virtual void CollisionEventFromView(VehicleModel otherVehicle, Vector3 point)
    {
        // Collisions reported by the view are forwarded only for the active vehicle.
        if (otherVehicle == GameSession.ActiveVehicle)
            GameSession.CollisionObstacleHitsVehicle(Model, otherVehicle, point);
    }

    public virtual void HandleCollision(ICollidable other)
    {
        if (other is VehicleModel)
        {
            var vehicleModel = other as VehicleModel;
            // Touching a vehicle kills the obstacle using the vehicle's damage source and its
            // piercing state.
            Health.Kill(vehicleModel.GetDamageSource(), vehicleModel.Buffs.Piercing);
            if (vehicleModel.Template.weaponSystem != null)
            {
                // AddBuff ignores a null template, so a weapon system without an onHitBuff adds
                // nothing.
                Buffs.AddBuff(vehicleModel.Template.weaponSystem.onHitBuff);
            }
        }
    }
}
