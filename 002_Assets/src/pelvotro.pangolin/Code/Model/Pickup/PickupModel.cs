/*
 * Pooled model for a collectible on the road. It holds motion state and a lifetime that Init
 * copies from its Definition. PoolReset zeroes the motion and restores horizontal handling.
 * IsXpPickup reports whether any level of the definition grants Xp. IsTimeModifiable reports
 * whether any level's buff has a positive boostedExtraDuration.
 */
using pelvotro.pangolin.config;
using UnityEngine;

public class PickupModel : BaseModel<PickupTemplate, PickupController>,
	ICollidable,
	IRoadRunner,
	IIdentifiable
{
	public float Rotation;
	public float RotationSpeed;
	public Vector2 Velocity;
	public Vector2 Acceleration;
	public float Duration;
	public HandlingDirection Direction;

	private readonly RoadRunner runner = new RoadRunner();

	public PickupModel() : base() {}
	public RoadRunner Runner => runner;

	public void Init()
	{
		Duration = Definition.duration;
		// The runner is reset again here, so its road position starts fresh even if PoolReset was
		// skipped.
		runner.PoolReset();
	}

	public override void PoolReset()
	{
		base.PoolReset();
		runner.PoolReset();
		Rotation = 0;
		RotationSpeed = 0;
		Velocity = new Vector2();
		Acceleration = new Vector2();
		Duration = 0;
		Direction = HandlingDirection.Horizontal;
	}

	public void OnCollision(ICollidable other)
	{
		Controller.HandleCollision(other);
	}

	public DamageSource GetDamageSource()
	{
		return new DamageSource()
		{
			type = "pickup",
			id = Definition == null ? null : Definition.id
		};
	}

	public bool IsXpPickup()
	{
		var isXp = false;
		// The loop stops at the first level that grants Xp; an empty level list returns false.
		foreach (var level in Definition.pickupLevels)
		{
			if (level.resource != null && level.resource.type == ResourceType.Xp)
			{
				isXp = true;
				break;
			}
		}

		return isXp;
	}

    public bool IsTimeModifiable()
    {
        var has = false;
        foreach (var level in Definition.pickupLevels)
        {
            // Levels without a buff, or with zero extra duration, do not count.
            if (level.buff != null && level.buff.boostedExtraDuration > 0)
            {
                has = true;
                break;
            }
        }

        return has;
    }
}
