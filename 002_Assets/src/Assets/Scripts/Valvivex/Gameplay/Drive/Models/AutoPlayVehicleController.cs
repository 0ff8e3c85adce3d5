/*
 * Runs an AI-driven vehicle that follows an AutoPlayInputController's runner. Init subscribes to
 * chunk, zone and transformation events, and CleanUp must remove the same three listeners. Those
 * events switch IsActive and HomeZoneTemplate, so a vehicle stays idle until a passed chunk
 * belongs to its home zone. Each Tick on an active vehicle in Playing state fires weapons and
 * drones, sets runner position and distance from the template's handling settings, and adds to the
 * session's travelled distance. Collisions are handled only while the vehicle is active.
 */
using pelvotro.pangolin.config;
using UnityEngine;

public class AutoPlayVehicleController : BaseVehicleController {
    public AutoPlayVehicleController(IInputController playerInput) : base() {
        // The cast through object with `as` gives null when the input is some other
        // IInputController type.
        PlayerInput = (object)playerInput as AutoPlayInputController;
    }

    public AutoPlayInputController PlayerInput { get; private set; }

    public override void Init(GameSessionModel gameSession, VehicleModel vehicle) {
        base.Init(gameSession, vehicle);

        GameSession.WorldBuilderStrategy.OnRoadChunkPassed.AddListener(OnRoadChunkPassed);
        GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(OnZoneChanged);
        GameSession.OnTransformationSpawned.AddListener(OnTransformationSpawned);

        // Plain vehicles start idle with no home zone, and OnRoadChunkPassed assigns one later.
        // Transformations with a forced zone start idle, pinned to that zone. Other
        // transformations keep their current IsActive.
        if(!Model.IsTransformation) {
            Model.IsActive = false;
            Model.HomeZoneTemplate = null;
        }else if(Model.IsTransformation && Model.Template.forcedZoneChange != null) {
            Model.IsActive = false;
            Model.HomeZoneTemplate = Model.Template.forcedZoneChange;
        }
        
    }

    public override void CleanUp() {
        base.CleanUp();

        GameSession.WorldBuilderStrategy.OnRoadChunkPassed.RemoveListener(OnRoadChunkPassed);
        GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(OnZoneChanged);
        GameSession.OnTransformationSpawned.RemoveListener(OnTransformationSpawned);
    }

    private void OnZoneChanged(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify) {
        // Only Vehicle notifications move a transformation's home zone, so portal changes fired by
        // HandleCollision with the Obstacle type do not.
        if(Model.IsTransformation && notify == WorldBuilderStrategy.ZoneNotifyTypes.Vehicle) {
            Model.HomeZoneTemplate = zone;
        }
    }

    private void OnTransformationSpawned(VehicleModel model) {
        // A spawned transformation sends every plain vehicle idle until a later chunk reactivates
        // it.
        if(!Model.IsTransformation) {
            Model.IsActive = false;
        }
    }

    private void OnRoadChunkPassed(RoadChunkModel chunk) {
        // While a transformation is the active vehicle, plain vehicles ignore passed chunks
        // entirely and keep their home zone.
        if(!Model.IsTransformation && GameSession.ActiveVehicle.IsTransformation) {
            return;
        }

        if(!Model.IsTransformation && Model.HomeZoneTemplate != GameSession.ActiveZoneTemplate) {
            Model.HomeZoneTemplate = GameSession.ActiveZoneTemplate;
        }

        // Activation happens on the first passed chunk whose zone matches the home zone.
        if(chunk.Zone == Model.HomeZoneTemplate && !Model.IsActive) {
            Model.IsActive = true;
        }
    }

    protected override void OnBuffActivated(global::pelvotro.pangolin.config.BuffTemplate buff) {
        base.OnBuffActivated(buff);
        
        // The buff's mission tag stays on the player for the buff's lifetime and is removed in
        // OnBuffDeactivated.
        GameSession.Player.MissionTags.AddTag(buff.missionTag);
    }
    
    protected override void OnBuffDeactivated(global::pelvotro.pangolin.config.BuffTemplate buff) {
        base.OnBuffDeactivated(buff);

        // The wipe is triggered when a screenWipe buff ends, using this vehicle's Piercing value.
        if(buff.screenWipe) { GameSession.ScreenWipe(Model, Buffs.Piercing); }
        GameSession.Player.MissionTags.RemoveTag(buff.missionTag);
    }

    /// <summary>
    /// SmoothDamp velocity state kept between ticks. handlingVelocity is shared by both Fixed
    /// handling branches.
    /// </summary>
    private float handlingVelocity;
    private float handlingDistance;

    public override void Tick(float deltaTime) {
        base.Tick(deltaTime);

        if(Model.IsActive && GameSession.State == GameSessionModel.GameState.Playing) {
            // * test crashing the car when driving *
            if(Model.Health.IsAlive && GameSession.DriveTime > 20f) {
                // The kill happens once DriveTime exceeds 20, while the vehicle is still alive.
                Model.Health.Kill(default(DamageSource), true);
            }

            // shooting
            if(Model.Health.IsAlive && Model.Template.weaponSystem != null) {
                VehicleBodyConfig bodyConfig = Model.GetVehicleBodyConfig();

                // loop weapon hardpoints
                for(int i = 0; i < Model.Template.weaponSystem.weaponHardpoints.Length; i++) {
                    // if not transformation and doesnt know how, dont shoot
                    if(!Model.IsTransformation && !Model.IsUpgradeUnlocked(Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef)) { continue; }

                    // shoot
                    int upgradeLevel = Model.GetUpgradeLevel(Model.Template.weaponSystem.weaponHardpoints[i].upgradeRef);
                    // A null Buffable means this hardpoint's shots ignore the vehicle's buffs.
                    Buffable buffs = Model.Template.weaponSystem.weaponHardpoints[i].affectedByBuffs ? Model.Buffs : null;

                    // Index i selects both the body override and the weapon, so hardpoint order
                    // must match between template and body config.
                    pelvotro.pangolin.config.WeaponSystemHardpointOverride ov = pelvotro.pangolin.Util.VehicleUtil.GetHardpointOverride(bodyConfig, i);

                    Model.Weapons.TryShoot(
                        GameSession,
                        Model.Template.weaponSystem.weaponHardpoints[i],
                        Model.Weapons.GetWeapon(i, upgradeLevel),
                        ov,
                        buffs,
                        Model.Runner.Distance,
                        Model.Runner.Position);
                }

                // shoot drones
                for(int d = 0; d < Model.Drones.Length; d++) {
                    var drone = Model.Drones[d];
                    // Empty drone slots are skipped. Drones have no unlock check or body override,
                    // but their buff-affected hardpoints use the parent vehicle's Buffs.
                    if(drone == null) { continue; }

                    for(int i = 0; i < drone.Template.weaponHardpoints.Length; i++) {
                        int upgradeLevel = drone.GetUpgradeLevel(drone.Template.weaponHardpoints[i].upgradeRef);
                        Buffable buffs = drone.Template.weaponHardpoints[i].affectedByBuffs ? Model.Buffs : null;

                        drone.Weapons.TryShoot(
                            GameSession,
                            drone.Template.weaponHardpoints[i],
                            drone.Weapons.GetWeapon(i, upgradeLevel),
                            null,
                            buffs,
                            drone.runner.Distance,
                            drone.runner.Position);
                    }
                }
            }

            if(Model.Template.handlingDirection == pelvotro.pangolin.config.HandlingDirection.Horizontal) {
                // * handling *
                switch(Model.Template.handlingType) {
                    case global::pelvotro.pangolin.config.HandlingType.Fixed:
                        // Eases the lateral position toward the template's fixed position, taking
                        // about 0.25 s.
                        Model.Runner.Position = Mathf.SmoothDamp(
                            Model.Runner.Position,
                            Model.Template.handlingPosition,
                            ref handlingVelocity, 0.25f);
                        break;

                    case global::pelvotro.pangolin.config.HandlingType.Input:
                        // Copies the input runner's position scaled by handlingMultiplier, along
                        // with its unscaled lateral speed.
                        Model.Runner.Position = PlayerInput.Runner.Position * Model.Template.handlingMultiplier;
                        Model.Runner.LateralSpeed = PlayerInput.Runner.LateralSpeed;
                        break;
                }

                // * autoplay distance offset *
                Model.Runner.Distance = Mathf.SmoothDamp(Model.Runner.Distance, PlayerInput.Runner.Distance, ref handlingDistance, 0.25f);
            }else if(Model.Template.handlingDirection == pelvotro.pangolin.config.HandlingDirection.Vertical) {
                Vector2 n = PlayerInput.Runner.Normalised;
                // This maps the input's normalised x around 0.5 and scales it. For example, with
                // n.x 0.75 and multiplier 2, the factor is 0.25*2+0.5 = 1.0. With worldSize 400,
                // the distance is then 1.0*1600 - 200 = 1400.
                float handlingFactor = (n.x-0.5f) * Model.Template.handlingMultiplier + 0.5f;
                float distance = handlingFactor * 1600f - Model.Template.worldSize * 0.5f;

                switch(Model.Template.handlingType) {
                    case global::pelvotro.pangolin.config.HandlingType.Fixed:
                        Model.Runner.Distance = Mathf.SmoothDamp(
                            Model.Runner.Distance,
                            Model.Template.handlingPosition,
                            ref handlingVelocity, 0.25f);
                        // Vertical handling swaps the axes, so Distance carries the steering and
                        // Position stays fixed.
                        Model.Runner.Position = 0f;
                        break;

                    case global::pelvotro.pangolin.config.HandlingType.Input:
                        Model.Runner.Distance = distance;
                        Model.Runner.LateralSpeed = PlayerInput.Runner.LateralSpeed;
                        Model.Runner.Position = Model.Template.playerDriveDistance;
                        break;
                }
            }

            // * distance *
            float fd = FinalMoveSpeed * GameSession.FinalDifficultyModifier * deltaTime;
            GameSession.DistanceTravelled += fd;
            GameSession.DeltaTravelledAccumulator += fd;
            // This credits stats in 10-unit steps and keeps the remainder. For example, an
            // accumulator of 9 plus a step of 3 gives 12, so 10 is added to stats and 2 is kept.
            // Only one step is credited per tick, so any larger excess drains over later ticks.
            if(GameSession.DeltaTravelledAccumulator > 10f) {
                App.Instance.Profile.Stats.Add(global::pelvotro.pangolin.config.StatType.DistanceTravelled, 10L);
                GameSession.DeltaTravelledAccumulator -= 10f;
            }
        }
    }

    public override bool TryDestroy(float deltaTime) {
        // Removal happens only when the base declines and the vehicle is dead. In that case it
        // clears the timescale, destroys the model and reports true.
        if(!base.TryDestroy(deltaTime) && !Model.Health.IsAlive) {
            PlayerInput.CleanTimescale();
            GameSession.DestroyVehicleModel(Model);
            return true;
        }

        return false;
    }

    public override void HandleCollision(ICollidable other) {
        base.HandleCollision(other);

        // Base handling always runs, but an idle vehicle ignores pickups and obstacles.
        if(!Model.IsActive) { return; }

        if(other is PickupModel) {
            PickupModel pickup = other as PickupModel;
            CollectPickup(pickup);
        } else if(other is ObstacleModel) {
            var obstacle = other as ObstacleModel;
            // Damage is scaled by the obstacle's own DamageModifier, and the obstacle's Piercing
            // flag is passed through with it.
            Health.TakeDamage(obstacle.Definition.damage * obstacle.Buffs.DamageModifier, obstacle.GetDamageSource(), obstacle.Buffs.Piercing);
            Buffs.AddBuff(obstacle.Definition.onHitBuff);

            if(obstacle.Definition.portalDestination != null) {
                // Fired as an Obstacle notification, which this class's OnZoneChanged does not use
                // to change the home zone.
                GameSession.WorldBuilderStrategy.OnZoneChanged.Fire(obstacle.Definition.portalDestination, WorldBuilderStrategy.ZoneNotifyTypes.Obstacle);
            }
        }
    }
}
