/*
 * Tracks per-hardpoint firing state for one vehicle and turns it into projectiles or laser shots.
 * Init creates a WeaponState for each hardpoint, and Tick refreshes every state's aim direction
 * and counts down its shot timer. TryShoot, called with the weapon chosen for a hardpoint, fires
 * once that timer has gone below zero. Aim comes from the hardpoint's launch type, such as the
 * nearest vehicle of another team, a fixed or waving angle, or the input runner. Shots go to the
 * session as projectile models or out through OnLaserBeamFired, and each firing is announced
 * through OnHardpointFired.
 */
using pelvotro.pangolin.config;
using System.Collections.Generic;
using UnityEngine;
using pelvotro.pangolin.Util;
using pelvotro.pangolin;
using DG.Tweening;

public class WeaponSystem : ITickable, ITeamMember {
    public GameSessionModel GameSession;
    public WeaponHardpointItem[] Hardpoints;

    private ITeamMember TeamMember;

    /// <summary>
    /// Reads from the team member given to Init, so it is only usable after Init and before
    /// PoolReset.
    /// </summary>
    public Teams Team {
        get { return TeamMember.Team; }
    }

    public RoadRunner Runner;

    /// <summary>
    /// Carries the launch data of one laser shot to OnLaserBeamFired listeners; OnCollision does
    /// nothing.
    /// </summary>
    public class LaserBeamShot : ICollidable, IIdentifiable {
        public uint InstanceId { get; set; }
        public WeaponTemplate WeaponTemplate;
        public WeaponHardpointItem WeaponHardPoint;
        public Buffable WeaponBuffs;

        public Vector2 LaunchPosition;
        public Vector2 LaunchVector;

        public void OnCollision(ICollidable collider) {
        }
        public DamageSource GetDamageSource() {
            return new DamageSource() { id = (WeaponTemplate != null ? WeaponTemplate.id : null), type = "laser" };
        }
        public void PoolReset()
        {
            WeaponTemplate = null;
            WeaponHardPoint = null;
            WeaponBuffs = null;
            LaunchPosition = Vector2.zero;
            LaunchVector = Vector2.zero;
        }
    }
    /// <summary>
    /// One shared instance is refilled for every laser shot, so listeners that keep it see later
    /// shots' data; InstanceId is incremented per shot to tell shots apart.
    /// </summary>
    private static LaserBeamShot tempLaserBeamShot = new LaserBeamShot();
    public readonly Command<LaserBeamShot> OnLaserBeamFired = new Command<LaserBeamShot>();

    /// <summary>
    /// AmmoCount of -1 means not yet loaded, and TryShoot fills it from the weapon on the first
    /// firing. RandomNumber, in -1..1, spreads the aim and is redrawn after each firing.
    /// </summary>
    public class WeaponState {
        public Vector2 AimDirection;
        public float NextShootTime;
        public int AmmoCount;
        public float RandomNumber;
    }
    public readonly Dictionary<WeaponHardpointItem, WeaponState> WeaponStateMap = new Dictionary<WeaponHardpointItem, WeaponState>();

    public readonly Command<WeaponHardpointItem> OnHardpointFired = new Command<WeaponHardpointItem>();

	/// <summary>
	/// Clears listeners and states so the pooled object can be reused.
	/// </summary>
	public void PoolReset()
	{
        OnLaserBeamFired.ClearListeners();
        GameSession = null;
        TeamMember = null;
        Runner = null;
        WeaponStateMap.Clear();
        OnHardpointFired.ClearListeners();
	}

    public void Init(GameSessionModel gameSession, ITeamMember team, WeaponHardpointItem[] hardpoints, RoadRunner source) {
        GameSession = gameSession;
        Hardpoints = hardpoints;
        Runner = source;
        TeamMember = team;
        if (Hardpoints != null) {
            foreach (WeaponHardpointItem hardpoint in Hardpoints) {
                // An existing state is kept, so calling Init again with the same hardpoints
                // without PoolReset does not reset timers or ammo. The first shot waits
                // launchDelay seconds.
                if (!WeaponStateMap.ContainsKey(hardpoint)) {
                    WeaponStateMap.Add(hardpoint, new WeaponState() { AmmoCount = -1, NextShootTime = hardpoint.launchDelay, RandomNumber = UnityEngine.Random.Range(-1f,1f)});
                }
            }
        }
    }

    /// <summary>
    /// Aim must be refreshed here before TryShoot, which uses the stored AimDirection.
    /// </summary>
    public void Tick(float deltaTime) {
        foreach(var it in WeaponStateMap){
            it.Value.AimDirection = GetLaunchDirection(it.Key);
            it.Value.NextShootTime -= deltaTime;
        }
    }

    private Vector2 GetLaunchDirection(WeaponHardpointItem hardPoint){
        //Enemy
        //Fixed
        //Random
        //Input
        switch (hardPoint.launchType) {
            // Picks the vehicle of another team that is nearest by squared distance. With no
            // session or no such vehicle, it falls through to the fixed-angle aim at the end.
            case LaunchType.Enemy:
                if (GameSession != null){
                    float currentClostestDistance = float.MaxValue;
                    VehicleModel target = null;
                    Vector2 start = Runner.Location;
                    foreach(var it in GameSession.Vehicles){
                        if (it.Team == Team){
                            continue;
                        }
                        Vector2 diff = it.Runner.Location - start;
                        if (diff.sqrMagnitude < currentClostestDistance){
                            currentClostestDistance = diff.sqrMagnitude;
                            target = it;
                        }
                    }
                    if (target != null){
                        Vector2 end = target.Runner.Location;
                        // Enemy-team targets are aimed at a point behind them by half their
                        // template speed along the distance axis. Other targets get a random
                        // sideways scatter, which is zero when targetMultiplier is 1, plus
                        // targetOffset ahead.
                        if(target.Team == Teams.Enemy){
                            end -= Vector2.up * target.Template.speed * 0.5f;
                        } else {
                            end.x += WeaponStateMap[hardPoint].RandomNumber * 935f * 0.5f * (hardPoint.targetMultiplier-1);
                            end.y += hardPoint.targetOffset;
                        }
                        // The hardpoint's own offsets are removed from the difference before it is
                        // normalised.
                        Vector2 diff = end - start - new Vector2(hardPoint.positionOffset, hardPoint.distanceOffset);
                        Vector2 normal = diff.normalized;
                        return new Vector2(normal.x, normal.y); 
                    }
                }
                break;
            case LaunchType.Fixed:
                float angle = hardPoint.aimAngle;
                if (GameSession != null){
                    // Example: RandomNumber 0.5 with targetMultiplier 1.2 adds 0.5 × 0.2 × 90 = 9
                    // degrees.
                    angle += WeaponStateMap[hardPoint].RandomNumber * (hardPoint.targetMultiplier-1) * 90;
                }
                // The negated angle turns clockwise from straight up for the player and from
                // straight down otherwise.
                return Quaternion.Euler(0, 0, -angle) * (Team == Teams.Player ? Vector3.up : -Vector3.up);
            case LaunchType.Random:
                if (GameSession != null){
                    Vector2 diff = new Vector2(WeaponStateMap[hardPoint].RandomNumber * 935f * 0.5f * hardPoint.targetMultiplier, hardPoint.targetOffset);
                    Vector2 normal = diff.normalized;
                    return new Vector2(normal.x, normal.y); 
                }
                break;
            case LaunchType.Input:
                if (GameSession != null){
                    IInputController input = GameSession.InputController;
                    Vector2 diff = new Vector2(input.Runner.Location.x * hardPoint.targetMultiplier, hardPoint.targetOffset);
                    Vector2 normal = diff.normalized;
                    return new Vector2(normal.x, normal.y);
                }
                break;
            case LaunchType.Wave:
                if(GameSession != null){
                    // Swings between -aimAngle and aimAngle with the sine of game time, so all
                    // waving hardpoints move in step.
                    float waveOscillation = (hardPoint.aimAngle * Mathf.Sin(Time.time));
                    return Quaternion.Euler(0, 0, -waveOscillation) * (Team == Teams.Player ? Vector3.up : -Vector3.up);
                }
                break;
        }
        
        // Fallback for a missing session or target, and for any unlisted launch type.
        return Quaternion.Euler(0, 0, -hardPoint.aimAngle) * (Team == Teams.Player ? Vector3.up : -Vector3.up);
    }

    /// <summary>
    /// Example: with three weapon levels, level 5 clamps to index 2 and level -1 to index 0. An
    /// out-of-range hardpoint index or an empty progression returns null.
    /// </summary>
    public WeaponTemplate GetWeapon(int hardPoint, int level){
        
        if (Hardpoints != null && Hardpoints.Length > 0 && Hardpoints.Length > hardPoint) {
            if (Hardpoints[hardPoint].weaponProgression == null || Hardpoints[hardPoint].weaponProgression.weaponLevels.Length <= 0){
                return null;
            }
            var weapon = Hardpoints[hardPoint];
            if (weapon == null || weapon.weaponProgression == null)
                return null;
            level = Mathf.Clamp(level,0, weapon.weaponProgression.weaponLevels.Length - 1);
            return weapon.weaponProgression.weaponLevels[level].weapon;
        }

        return null;
    }

    public virtual void TryShoot(GameSessionModel gameSession, WeaponHardpointItem hardPoint, WeaponTemplate weapon, WeaponSystemHardpointOverride hardpointOverride, Buffable buffs,float distance, float position) {
        if (weapon == null)
            return;
        WeaponState state = WeaponStateMap[hardPoint];
        // Expects a state from Init for this hardpoint; the dictionary lookup throws otherwise.
        if (state.NextShootTime < 0) {
            if (state.AmmoCount == -1) {
                state.AmmoCount = weapon.ammoCount;
            }
            // Example: 2 base shots with a modifier of 1.5 and 1 extra shot gives (int)3.0 + 1 =
            // 4.
            int numShots = (int)(weapon.numShots * (buffs != null ? buffs.ShotCountModifier : 1)) + (buffs != null ? buffs.ExtraShots : 0);
            float rateOfFire = weapon.rateOfFire * (buffs != null ? buffs.FireRateModifier : 1);
            Vector2 aimDirection = state.AimDirection;
            // Perpendicular to the aim; for straight up (0,1) it is (1,0), so the shots line up
            // sideways.
            Vector2 shotSpaceing = new Vector2(aimDirection.y, -aimDirection.x);
            Vector2 hardpointOffset = (Vector2)VehicleUtil.GetHardpointOffset(hardPoint, hardpointOverride);
            // Starts half the total spread before the centre so the shots sit evenly around it; 3
            // shots with spacing 10 land at -10, 0 and +10.
            Vector2 startPosition = new Vector2(position,distance) + hardpointOffset - shotSpaceing * ((numShots - 1) * weapon.shotSpacing * 0.5f);
            for (int i = 0; i < numShots; ++i) {
                if (weapon.type == WeaponType.Projectile) {
                    gameSession.CreateProjectileModel(this, weapon, buffs, startPosition.x, startPosition.y, state.AimDirection, state.RandomNumber, hardPoint.targetType);
                } else if (weapon.type == WeaponType.Laser) {
                    tempLaserBeamShot.InstanceId++;
                    tempLaserBeamShot.WeaponHardPoint = hardPoint;
                    tempLaserBeamShot.WeaponTemplate = weapon;
                    tempLaserBeamShot.WeaponBuffs = buffs;
                    tempLaserBeamShot.LaunchPosition = new Vector2(startPosition.x, startPosition.y);
                    tempLaserBeamShot.LaunchVector = state.AimDirection;
                    OnLaserBeamFired.Fire(tempLaserBeamShot);
                }
                startPosition += weapon.shotSpacing * shotSpaceing;
            }
            if (Team == Teams.Player) {
                gameSession.Player.Stats.Add(StatType.ShotsFired, numShots);
            }
            // Weapons with ammoCount 0 or less never reload and always wait 1/rateOfFire. Example:
            // with ammoCount 3, the first two firings wait at the fire rate; on the third the
            // count hits 0, reloadTime is applied and the magazine refills.
            if (weapon.ammoCount > 0 && state.AmmoCount > 0) {
                state.AmmoCount--;
            }
            if (weapon.ammoCount > 0 && state.AmmoCount == 0) {
                state.NextShootTime = weapon.reloadTime;
                state.AmmoCount = weapon.ammoCount;
            } else {
                state.NextShootTime = 1f / rateOfFire;
            }
            state.RandomNumber = UnityEngine.Random.Range(-1f, 1f);
            OnHardpointFired.Fire(hardPoint);
        }
    }


}
