/*
 * Drives one pooled pickup each frame. Tick applies an optional magnet pull toward the active
 * vehicle, spins the pickup, adds acceleration to velocity, then moves its runner along both axes
 * according to the definition's motion types, and counts down a timed pickup's duration.
 * TryDestroy then removes a timed pickup whose duration has reached zero. Init must set the
 * session and model before Tick, and PoolReset clears them when the object goes back to the pool.
 */
using UnityEngine;

public class PickupController : IController, IPoolableModel, ITickableDestroyable
{
	public GameSessionModel GameSession;
	public PickupModel Model;

	/// <summary>
	/// Seconds left before another edge bounce is allowed; each bounce sets it to 0.15, and
	/// PoolReset sets it to 0.
	/// </summary>
	private float BounceTimer;


    public PickupController()
    {
    }

    public uint InstanceId { get; set; }


	public void PoolReset()
	{
		GameSession = null;
		Model = null;

        BounceTimer = 0f;
	}

	public void Init(GameSessionModel gameSession, PickupModel pickup)
	{
		GameSession = gameSession;
		Model = pickup;
	}

	public virtual void CleanUp()
	{

	}

	public void CollisionEventFromView(VehicleModel otherEntity, Vector3 point)
	{
		// Only the session's active vehicle counts here; any other vehicle touching the view is
		// ignored.
		if (ReferenceEquals( otherEntity, GameSession.ActiveVehicle ) ) {
			GameSession.CollisionPickupHitsVehicle(this.Model, otherEntity, point);
		}
	}

	public void HandleCollision(ICollidable other)
	{
		if (other is VehicleModel)
		{
			GameSession.DestroyPickupModel(this.Model, true);
		}
	}

	public void Tick (float deltaTime)
    {
		if (GameSession.ActiveVehicle.Buffs.Magnet && Model.Definition.affectedByMagnet)
		{
			VehicleModel activeVehicle = GameSession.ActiveVehicle;
			// The pull aims at the middle of the vehicle's length: x is the lateral gap, and y is
			// the gap to the vehicle's distance plus half its worldSize.
			Vector2 magnetVector = new  Vector2 (activeVehicle.Runner.Position - Model.Runner.Position, activeVehicle.Runner.Distance + activeVehicle.Template.worldSize*0.5f - Model.Runner.Distance);
		    			
			// Example: at 400 units the factor is 0.5, which gives a force of 10000 scaled by the
			// frame time; at 800 units or more there is no pull.
			if (magnetVector.sqrMagnitude < 800f * 800f)
		    {
				float magnetFactor = (1f - magnetVector.magnitude / 800f);
				float magnetForce = 20000f * magnetFactor;

				Vector2 direction = magnetForce * magnetVector.normalized * Time.deltaTime;

				if (Model.Direction == CollisionSystemHelpers.Direction.Road)
				{
					Model.Velocity += direction;
				}
				else
				{
					// Off the road direction the axes are swapped, to match Physics motion below,
					// which applies x to distance and y to position.
					Model.Velocity += new Vector2 (direction.y, direction.x);
				}
		    }
		}

		Model.Rotation = Mathf.Repeat(Model.Rotation + Model.RotationSpeed * Time.deltaTime, 360f);//make sure never overflow to infinite
		Model.Velocity += Model.Acceleration * Time.deltaTime;

		switch (Model.Definition.horizontalMotionType) {
		case pelvotro.pangolin.config.HorizontalPickupMotionType.Physics:
			if (Model.Direction == CollisionSystemHelpers.Direction.Road)
			{
				Model.Runner.Position += Model.Velocity.x * Time.deltaTime;
			}
			else
			{
				Model.Runner.Distance += Model.Velocity.x * Time.deltaTime;
			}

			//clamp x position to the available pickup area and bounce back if it will reach the max borders
			if (Model.Direction == CollisionSystemHelpers.Direction.Road)
			{
				int sideWidth = CoordSystemOffsetHelper.HorizontalCoinAreaPosX;
				int posLowLimit = -sideWidth / 2;
				int posUpLimit = sideWidth / 2;

				//add some delay before bouncing so that we don't get a near infinity back-forth bounce in case of corners
				//that is shifty when the pickup reach the corner of the screen
				if (BounceTimer > 0)
				{
					BounceTimer -= deltaTime;
				}

				// Only once the timer has run out can a border hit clamp the pickup and reverse
				// its x velocity.
				if (BounceTimer <= 0)
				{
					if (Model.Runner.Position <= posLowLimit || Model.Runner.Position >= posUpLimit)
					{
						Model.Runner.Position = Mathf.Clamp(Model.Runner.Position, posLowLimit, posUpLimit);
						Model.Velocity.x *= -1f;
						BounceTimer = 0.15f;
					}
				}
			}
			break;
		case pelvotro.pangolin.config.HorizontalPickupMotionType.Curve:
			// Curve motion ignores velocity and swings up to 40% of the coin area width to each
			// side, driven by global time, so every curve pickup moves in step.
			Model.Runner.Position = Mathf.Sin(Time.time) * CoordSystemOffsetHelper.HorizontalCoinAreaPosX * 0.4f;
			break;
		case pelvotro.pangolin.config.HorizontalPickupMotionType.Fixed:
			break;
		}

		switch (Model.Definition.verticalMotionType) {
		case pelvotro.pangolin.config.VerticalPickupMotionType.Physics:
			if (Model.Direction == CollisionSystemHelpers.Direction.Road)
			{
				Model.Runner.Distance += Model.Velocity.y * Time.deltaTime;
			}
			else
			{
				Model.Runner.Position += Model.Velocity.y * Time.deltaTime;
			}
			break;
		case pelvotro.pangolin.config.VerticalPickupMotionType.Relative:
			// Distance shrinks by the pickup's own speed plus the active vehicle's speed times the
			// difficulty modifier.
			Model.Runner.Distance -= (Model.Definition.speed + GameSession.ActiveVehicle.FinalMoveSpeed * GameSession.FinalDifficultyModifier) * deltaTime;
			break;
		case pelvotro.pangolin.config.VerticalPickupMotionType.Fixed:
			Model.Runner.Distance -= Model.Definition.speed * deltaTime;
			break;
		}

		//smart timer for timed pickups
		if (Model.Definition.duration > 0f && Model.Duration > 0f)
		{
			// The countdown stops once Duration reaches zero or below, and TryDestroy treats any
			// value in that range as expired.
			Model.Duration -= deltaTime;
		}
	}

	/// <summary>
	/// Returns true only after destroying an expired timed pickup; a pickup whose definition
	/// duration is 0 never expires here.
	/// </summary>
	public bool TryDestroy(float deltaTime)
	{
		//removing timed pickups from the play-field once their timer is out
		if (Model.Definition.duration > 0f && Model.Duration <= 0f)
		{
			GameSession.DestroyPickupModel(this.Model, true);
			return true;
		}
		
		return false;
	}
}
