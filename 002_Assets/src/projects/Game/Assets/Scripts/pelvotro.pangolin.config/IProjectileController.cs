/*
 * Declares what a projectile controller provides: session setup and view collision forwarding.
 */
using UnityEngine;

public interface IProjectileController : IController, ICollidable, ITickable
{
  void Init(GameSessionModel gameSession, ProjectileModel projectile);
  void CollisionEventFromView(VehicleModel vehicle, Vector3 point);
}
