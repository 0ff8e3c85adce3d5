/*
 * Moves a pickup each frame. Steps run in order: an optional magnet pull toward the active
 * vehicle, spin, acceleration, separate horizontal and vertical motion modes, then a countdown
 * that removes timed pickups. Direction decides whether velocity x and y drive position and
 * distance or the reverse, so the magnet force is swapped to match. View collisions are forwarded
 * to the session only for the active vehicle, and HandleCollision removes the pickup on any
 * vehicle contact. BounceTimer is the state kept here between ticks.
 */
using UnityEngine;

public class BasePickupController : IPickupController {
	public GameSessionModel GameSession;
	public PickupModel Model;

	private float BounceTimer = 0f;

	public void Init (GameSessionModel gameSession, PickupModel pickup) {
		GameSession = gameSession;
		Model = pickup;
	}

	public virtual void CleanUp() {
		
	}

	public void CollisionEventFromView(VehicleModel otherEntity, Vector3 point) {
		if(otherEntity == GameSession.ActiveVehicle) {
			GameSession.CollisionPickupHitsVehicle(Model, otherEntity, point);
		}
	}

	public void HandleCollision(ICollidable other) {
		if(other is VehicleModel) {
			GameSession.DestroyPickupModel(Model);
		}
	}

	public void Tick(float deltaTime) {
		if(GameSession.ActiveVehicle.Buffs.Magnet && Model.Definition.affectedByMagnet) {
			var vehicle = GameSession.ActiveVehicle;
			// The target is the vehicle's centre along distance, half its worldSize ahead of its
			// runner.
			var delta = new Vector2(vehicle.Runner.Position - Model.Runner.Position, vehicle.Runner.Distance + vehicle.Template.worldSize*0.5f - Model.Runner.Distance);

			// The pull acts only within 800 units and weakens linearly with distance: 20000 at 0,
			// 10000 at 400 and zero at 800.
			if(delta.sqrMagnitude < 800*800) {
				float forceMagnitude = 20000*(1 - delta.magnitude/800);

				var force = forceMagnitude*delta.normalized*Time.deltaTime;

				if(Model.Direction == pelvotro.pangolin.config.WorldDirection.DistanceBased) {
					Model.Velocity += force;
				} else {
					// For pickups that are not distance-based, the axes are swapped, because
					// velocity x then drives distance and y drives position.
					Model.Velocity += new Vector2(force.y, force.x);					
				}
			}
		}

		// Rotation wraps into the range 0 to 360.
		Model.Rotation = Mathf.Repeat(Model.Rotation + Model.RotationSpeed * Time.deltaTime, 360);
		Model.Velocity += Model.Acceleration * Time.deltaTime;

		switch(Model.Definition.horizontalMotionType) {
			case pelvotro.pangolin.config.HorizontalPickupMotionType.Physics: {
				if(Model.Direction == pelvotro.pangolin.config.WorldDirection.DistanceBased) {
					Model.Runner.Position += Model.Velocity.x * Time.deltaTime;
				} else {
					Model.Runner.Distance += Model.Velocity.x * Time.deltaTime;	
				}

				if(Model.Direction == pelvotro.pangolin.config.WorldDirection.DistanceBased) {
					// With a width of 935, integer division gives bounds of -467 to 467.
					int boundsWidth = 935;
					int boundsStart = -boundsWidth/2;
					int boundsEnd = boundsWidth/2;
					// After a bounce, the timer blocks another for 0.15 s, so a pickup still
					// outside the edge does not flip its velocity back every frame.
					if(BounceTimer > 0) {
						BounceTimer -= deltaTime;
					}
					if(BounceTimer <= 0) {
						if(Model.Runner.Position <= boundsStart || Model.Runner.Position >= boundsEnd) {
							Model.Runner.Position = Mathf.Clamp(Model.Runner.Position, boundsStart, boundsEnd);
							Model.Velocity.x *= -1;
							BounceTimer = 0.15f;
						}
					}
				}
				break;
			}
			case pelvotro.pangolin.config.HorizontalPickupMotionType.Curve: {
				int boundsWidth = 935;
				// Curve ignores velocity and sweeps between about -374 and 374 (0.4 of 935) on
				// Time.time, so all curve pickups move in the same phase.
				Model.Runner.Position = Mathf.Sin(Time.time) * boundsWidth * 0.4f;
				break;
			}
			case pelvotro.pangolin.config.HorizontalPickupMotionType.Fixed: {

				break;
			}
		}

		switch(Model.Definition.verticalMotionType) {
			case pelvotro.pangolin.config.VerticalPickupMotionType.Physics: {
				if(Model.Direction == pelvotro.pangolin.config.WorldDirection.DistanceBased) {
					Model.Runner.Distance += Model.Velocity.y * Time.deltaTime;
				} else {
					Model.Runner.Position += Model.Velocity.y * Time.deltaTime;				
				}

				break;
			}
			case pelvotro.pangolin.config.VerticalPickupMotionType.Relative: {
				// Relative moves like a road-relative obstacle: the pickup's own speed plus the
				// vehicle's speed scaled by difficulty.
				Model.Runner.Distance -= (Model.Definition.speed + GameSession.ActiveVehicle.FinalMoveSpeed*GameSession.FinalDifficultyModifier) * deltaTime;
				break;
			}
			case pelvotro.pangolin.config.VerticalPickupMotionType.Fixed: {
				Model.Runner.Distance -= Model.Definition.speed * deltaTime;
				break;
			}
		}      

		// Only pickups with a positive definition duration count down. Once Duration reaches zero
		// the pickup is destroyed and the countdown stops.
		if(Model.Definition.duration > 0 && Model.Duration > 0) {
			Model.Duration -= deltaTime;

			if (Model.Duration <= 0) {
				GameSession.DestroyPickupModel(Model);
			}
		}
	}
}
