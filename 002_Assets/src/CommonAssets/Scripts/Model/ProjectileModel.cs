/*
 * Holds the per-shot state of a pooled projectile: the weapon, buffs, team and targeting values it
 * was fired with, plus its own road runner. Init fills it from a weapon system before use.
 * PoolReset clears every field so a recycled instance carries nothing over. Collisions are handed
 * straight to the controller.
 */
using UnityEngine;
using pelvotro.pangolin.config;

public class ProjectileModel : BaseModel<ProjectileTemplate, ProjectileController>, ICollidable, ITeamMember, IRoadRunner, IIdentifiable
{
    private readonly RoadRunner runner = new RoadRunner();
    public RoadRunner Runner {
        get { return runner; }
    }

    public WeaponTemplate Weapon { get; private set; }
	
	public Buffable Buffs { get; private set; }
    
    public Vector2 Direction;
    public float Angle;
	public float Radius;
    public float RandomNumber;

    public TargetType TargetType;
    public float Duration;

    public Teams Team { get; private set; }

    public float HitsRegistered;

    public void Init(WeaponSystem source, WeaponTemplate weapon, Buffable buffs, float randomNumber, TargetType targetType)
    {
        // The runner is reset here as well as in PoolReset, so Init starts from a fresh runner
        // whether or not PoolReset ran first.
        runner.PoolReset();

        Team = source.Team;
        Weapon = weapon;
        Buffs = buffs;
        RandomNumber = randomNumber;
        TargetType = targetType;
    }

    public override void PoolReset()
    {
        base.PoolReset();
        runner.PoolReset();

        Weapon = null;
        Buffs = null;
        Team = Teams.Friendly;
        Direction = default(Vector2);
        Angle = 0;
        Radius = 0;
        RandomNumber = 0;
        TargetType = TargetType.Fixed;
        Duration = 0f;
        HitsRegistered = 0;
    }

    public DamageSource GetDamageSource()
    {
        // The id falls back to null when Definition is unset, so building a damage source for an
        // undefined projectile does not throw.
        return new DamageSource
        {
            type = "projectile",
            id = Definition != null ? Definition.id : null,
        };
    }
    public void OnCollision(ICollidable other)
    {
        Controller.OnCollision(other);
    }
}
