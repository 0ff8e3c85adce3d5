/*
 * Pooled model of a drone attached to a vehicle. Init binds the drone to the session and its
 * owner, registers it in a slot and copies its duration from the template. It also adds the weapon
 * and charge components when the template defines them. PoolReset undoes all of this, detaching
 * the drone from its owner and clearing listeners, so the drone can be reused. The template is
 * looked up from the definition's template id on first use and cached until reset.
 */
using UnityEngine;

public class DroneModel : BaseModel<pelvotro.pangolin.model.DroneProfileTO, DroneController>, ITeamMember, IRoadRunner
{
	private pelvotro.pangolin.config.DroneTemplate _droneTemplate;
    public readonly RoadRunner runner = new RoadRunner();
    public readonly ChargeSystem Charger = new ChargeSystem();
    public readonly WeaponSystem Weapons = new WeaponSystem();

    public readonly Command<bool> OnActiveChanged = new Command<bool>();
    public readonly Command OnDestroyed = new Command();

    public GameSessionModel GameSession { get; private set; }

    public RoadRunner Runner { get { return runner; } }

    private bool _IsActive = true;
	/// <summary>
	/// Listeners are notified only when the value actually changes.
	/// </summary>
	public bool IsActive { get { return _IsActive; } set
		{
			if( _IsActive != value)
			{
                _IsActive = value;
				OnActiveChanged.Fire (value);
			}
		}}

    /// <summary>
    /// A drone has no team of its own; it reports its owner's.
    /// </summary>
    public Teams Team { get { return OwnerTeam.Team; } }

    public VehicleModel Owner { get; private set; }

    public RoadRunner OwnerRunner { get; private set; }
	public ITeamMember OwnerTeam { get; private set; }

    public float WantedOffset { get; private set; }

    public int DroneSlot { get; private set; }

    public float Duration { get; set; }

    public pelvotro.pangolin.config.DroneTemplate Template
    {
        get
        {
            if (_droneTemplate == null)
            {
                // Cached after the first lookup; PoolReset clears the cache so a reused drone
                // looks up its new definition's template.
                _droneTemplate = GameConfigHandler.Instance.Data.GetDroneDatabaseById(this.Definition.Template);
            }
            return _droneTemplate;
        }
    }

    public override void PoolReset()
    {
        base.PoolReset();

        GameSession = null;
        runner.PoolReset();

        Charger.PoolReset();
        Weapons.PoolReset();

        OnActiveChanged.ClearListeners();
        OnDestroyed.ClearListeners();

        _IsActive = true;

        // Removes the drone from its owner's drone list before the reference is dropped.
        if (Owner != null)
        {
            Owner.RemoveDrone(this);
            Owner = null;
        }

        OwnerRunner = null;
        OwnerTeam = null;

        DroneSlot = 0;
        Duration = 0;

        _droneTemplate = null;
    }

    public void Init ( GameSessionModel gameSession, VehicleModel owner, int slot )
    {
        GameSession = gameSession;

        runner.PoolReset();

        Owner = owner;
        OwnerRunner = owner.Runner;

        OwnerTeam = owner;
        Owner.AddDrone(this, slot);

        // Template reads Definition, so the definition must be set before Init is called.
        Duration = Template.duration;

        if (Template.weaponHardpoints != null)
        {
            Weapons.Init(GameSession, OwnerTeam, Template.weaponHardpoints, runner);
            AddComponent ( Weapons );
        }

        if (Template.droneChargeSystem != null)
        {
            // The level is -1 when there is no definition or no matching upgrade entry.
            int level = GetUpgradeLevel(Template.droneChargeSystem.upgradeType);
            Charger.Init(GameSession, level, Template.droneChargeSystem, Owner);
            AddComponent(Charger);
        }

        DroneSlot = slot;
    }

    /// <summary>
    /// Returns the level of the first upgrade matching the type, or -1 when none matches.
    /// </summary>
    public int GetUpgradeLevel(pelvotro.pangolin.config.UpgradeType type)
    {
        if (Definition == null)
        {
            return -1;
        }

        for (int i = 0; i < this.Definition.Upgrades.Length; i++)
        {
            if (Definition.Upgrades[i].upgradeType == type)
            {
                return Definition.Upgrades[i].level;
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns 0 when there is no template or no upgrade option of this type; otherwise it returns
    /// that option's maxLevel.
    /// </summary>
    public int GetUpgradeMaxLevel(pelvotro.pangolin.config.UpgradeType type)
    {
        int result = 0;
        if (Template == null)
        {
            return result;
        }


        var t = ArrayUtils.Find(Template.upgradeOptions, s => s.upgradeType == type);
        if (t == null)
        {
            return result;
        }

        var upgradeOption = ArrayUtils.Find(Template.upgradeOptions, s => s.upgradeType == type);
        if (upgradeOption == null)
        {
            return result;
        }

        result = t.maxLevel;

        return result;
    }

}
