/*
 * Pooled model for an enemy obstacle that runs along the road, collides, can be dodged, and
 * carries health, buff and weapon components. Init needs Definition already set, because the
 * weapons read its hardpoints. Init sets the team to Enemy and registers the three components.
 * PoolReset clears all of them and the foreshadow runner, which Init does not touch, and leaves
 * the team Friendly.
 */
using pelvotro.pangolin.config;

public class ObstacleModel :
	BaseModel<ObstacleTemplate, ObstacleController>,
	ICollidable,
	IDodgeable,
	ITeamMember,
	IRoadRunner,
	IIdentifiable
{
	public readonly RoadRunner runner = new RoadRunner();
	public GameSessionModel GameSession { get; private set; }
	public RoadRunner Runner => runner;

	public float FollowSpeed;
	public bool Flipped;
	public Teams Team { get; set; }

	public readonly Buffable Buffs = new Buffable();
	public readonly Health Health = new Health();
	public readonly WeaponSystem Weapons = new WeaponSystem();
	public readonly RoadRunner ForeshadowRunner = new RoadRunner();

	public ObstacleModel() : base() {}

	public void Init(GameSessionModel gameSessionModel)
	{
		GameSession = gameSessionModel;
		Team = Teams.Enemy;
		Runner.PoolReset();
		Weapons.Init(GameSession, this, Definition.weaponHardpoints, Runner);
		Health.Init();
		// Buffs are initialised after Health because they are bound to it.
		Buffs.Init(Health);
		AddComponent(Health);
		AddComponent(Buffs);
		AddComponent(Weapons);
	}

	public override void PoolReset()
	{
		base.PoolReset();
		GameSession = null;
		Runner.PoolReset();
		Health.PoolReset();
		Buffs.PoolReset();
		Weapons.PoolReset();
		ForeshadowRunner.PoolReset();
		Team = Teams.Friendly;
		FollowSpeed = 0;
		Flipped = false;
	}

	public void OnCollision(ICollidable other)
	{
		Controller.HandleCollision(other);
	}

	public void OnDodge(IDodgeable other, UnityEngine.Vector3 position)
	{
		// The dodge is passed back to the other party, with this obstacle as the thing dodged.
		other.OnDodge(this, position);
	}

	public DamageSource GetDamageSource()
	{
		// The id stays null when no Definition is assigned, so this is safe to call on a reset
		// instance.
		return new DamageSource()
		{
			type = "collision",
			id = Definition == null ? null : Definition.id
		};
	}
}
