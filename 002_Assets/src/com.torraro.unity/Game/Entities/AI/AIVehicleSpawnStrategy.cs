/*
 * Declares the contracts that game entities share. Collision and dodge callbacks identify entities
 * by an instance id. Obstacle and pickup controllers take the session and their model and receive
 * collision events from views. Spawn strategies and input control tick and are initialised from
 * the game session. IController adds CleanUp to tick and tick-destroy behaviour, and both obstacle
 * and pickup controllers extend it.
 */
using pelvotro.pangolin.config;
using UnityEngine;

public struct DamageSource
{
    public string type;
    public string id;
}

public interface IIdentifiable
{
    uint InstanceId { get; set; }
}

public interface ICollidable : IIdentifiable
{
    DamageSource GetDamageSource();

    void OnCollision(ICollidable other);
}

public interface IDodgeable : IIdentifiable
{
    void OnDodge(IDodgeable other, Vector3 position);
}

public interface IObstacleController : IController
{
    void Init(GameSessionModel gameSession, ObstacleModel obstacle);
    void CollisionEventFromView(VehicleModel otherVehicle, Vector3 point);
    void HandleCollision(ICollidable other);
}

public interface IPickupController : IController
{
    void Init(GameSessionModel gameSession, PickupModel vehicle);
    void CollisionEventFromView(VehicleModel otherEntity, Vector3 point);
    void HandleCollision(ICollidable other);
}

public interface IAIVehicleSpawnStrategy : ITickable
{
    void Init(GameSessionModel gameSession, IPangolinCoroutineRunner coroutineRunner);
}

public interface IInputController : ITickable
{
    RoadRunner Runner { get; }

    void Init(GameSessionModel gameSession);
    void CleanTimescale();
    bool Go { get; }
    bool UserPause { get; }
}

public interface IController : ITickableDestroyable, ITickable
{
    void CleanUp();
}

public interface IPickupSpawnerStrategy : ITickable
{
    void Init(GameSessionModel gameSession);
}
