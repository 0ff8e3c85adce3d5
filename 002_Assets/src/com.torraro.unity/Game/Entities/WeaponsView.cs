/*
 * Drives one weapon sprite on a vehicle. MakeView takes an instance from a pool and places it at
 * its hardpoint, Init hooks it to the WeaponSystem's fire and laser events, and Tick aims it and
 * plays out the effects those events start. Each fire event restarts the recoil, muzzle-flash and
 * charge timers from the hardpoint's NextShootTime, and Tick counts them down only while the
 * session is Playing. Laser shots are ray cast here, and the first qualifying vehicle hit gets the
 * collision and an impact. OnPoolSleep removes Init's listeners so the pooled object can be
 * reused.
 */
using pelvotro.pangolin.config;
using pelvotro.utils;
using UnityEngine;

public class WeaponView : MonoBehaviour, ITickable, IPoolableGameObject
{
    /// <summary>
    /// Parallel arrays with one entry per renderer of Charges or MuzzleFlashes, holding each
    /// renderer's animation and its unflipped local position and z rotation.
    /// </summary>
    public class PositionRotations
    {
        public SpriteAnimation[] Animations;
        public Vector3[] Positions;
        public float[] Rotations;
    }

    public WeaponSystem Weapons { get; private set; }
    public WeaponHardpointItem HardPoint { get; private set; }
    public WeaponTemplate WeaponTemplate { get; private set; }
    public GameObjectPool Pool { get; private set; }
    public PooledGameObject PooledObject { get; private set; }

    public SpriteRenderer Sprite { get; private set; }
    /// <summary>
    /// Hidden at alpha 0 by Init; after each shot they reappear and fade over the last 15% of the
    /// shot duration.
    /// </summary>
    public SpriteRenderer[] Charges;
    /// <summary>
    /// Hidden at alpha 0 by Init; for non-laser weapons each shot shows them and fades them out
    /// over the full duration.
    /// </summary>
    public SpriteRenderer[] MuzzleFlashes;
    public GameObject Reticle;
    public SpriteRenderer LaserBeam;
    public GameObject Parent { get; private set; }

    public bool AllowRotation = true;
    public bool FlipSpriteForRotation;

    /// <summary>
    /// World-space distance the weapon is pushed back along its own up axis on each shot; zero or
    /// less disables recoil.
    /// </summary>
    public float RecoilAmount = 5.0f;
    public PositionRotations MuzzleFlash = new PositionRotations();
    public PositionRotations Charge = new PositionRotations();
    /// <summary>
    /// The prefab's own flipX, captured in Awake; every later flip is measured against it.
    /// </summary>
    private bool StartFlip;
    /// <summary>
    /// Local position after MakeView placed the weapon, captured in Init; recoil always returns
    /// here.
    /// </summary>
    private Vector3 StartPosition;

    /// <summary>
    /// Recoil eases from recoilOrigin back to StartPosition while recoilTimeRemaining counts down
    /// from recoilDuration.
    /// </summary>
    private Vector3 recoilOrigin;
    private float recoilTimeRemaining;
    private float recoilDuration;

    private float muzzleFlashFadeDuration;
    private float muzzleFlashFadeTimeRemaining;

    private float chargesFadeDelayRemaining;
    private float chargesFadeDuration;
    private float chargesFadeTimeRemaining;

    /// <summary>
    /// Resources path of the impact spawned where a laser hits a vehicle of another team.
    /// </summary>
    public const string BulletImpactPrefab = "Sprites/Impacts/LaserImpact";

    /// <summary>
    /// Returns null when the template has no prefab; otherwise the pooled instance must carry a
    /// WeaponView, because the result is used unchecked.
    /// </summary>
    public static WeaponView MakeView(WeaponSystem weapons, WeaponHardpointItem hardPoint, WeaponSystemHardpointOverride hardpointOverride, WeaponTemplate weaponTemplate, GameObject parent, GameObjectPool pool)
    {
        WeaponView weaponView = null;
        if (string.IsNullOrEmpty(weaponTemplate.prefab) == false)
        {
            GameObject weaponPrefab = ResourceCache.Load<GameObject>(weaponTemplate.prefab);
            PooledGameObject weaponObject = pool.TryGet(weaponPrefab);
            weaponObject.transform.SetParent(parent.transform, false);
            // The offset is added to the parent's world position and is not rotated by the parent.
            Vector3 offset = pelvotro.pangolin.Util.VehicleUtil.GetHardpointOffset(hardPoint, hardpointOverride);

            weaponObject.transform.position = parent.transform.position + offset;
            // Divides out the parent's scale so the weapon ends up at 100 times the prefab's scale
            // relative to the parent; for example, prefab x 1 under a parent x 50 gives local x 2.
            weaponObject.transform.localScale = new Vector3(
                weaponPrefab.transform.localScale.x * 100.0f / parent.transform.localScale.x,
                weaponPrefab.transform.localScale.y * 100.0f / parent.transform.localScale.y,
                weaponPrefab.transform.localScale.z * 100.0f / parent.transform.localScale.z
            );

            weaponView = weaponObject.gameObject.GetComponent<WeaponView>();
            // Parent must be set before Tick runs: rotateParent hardpoints rotate it, and laser
            // hits on it are ignored.
            weaponView.Parent = parent;
            weaponView.Init( weapons, hardPoint, weaponTemplate, pool );
        }
        return weaponView;
    }

    /// <summary>
    /// Runs once per object, so StartFlip stays the prefab's value across pooled reuse.
    /// </summary>
    protected void Awake()
    {
        if (PooledObject == null)
            PooledObject = GetComponent<PooledGameObject>();

        Sprite = GetComponent<SpriteRenderer>();
        StartFlip = Sprite.flipX;
    }

    public void Init(WeaponSystem weapons, WeaponHardpointItem hardPoint, WeaponTemplate weaponTemplate, GameObjectPool pool)
    {
        Weapons = weapons;
        HardPoint = hardPoint;
        WeaponTemplate = weaponTemplate;
        Pool = pool;

        if (WeaponTemplate.Colors != null)
        {
            VehicleSpriteUtil.SetupColours(Sprite, WeaponTemplate.Colors);
        }

        // Must follow MakeView's positioning, because recoil resets to this value.
        StartPosition = transform.localPosition;

        // Every view on this WeaponSystem receives every hardpoint's fire event, so the handler
        // filters by HardPoint.
        Weapons.OnHardpointFired.AddListener(OnHardpointFired);
        InitPositionRotations(Charges, ref Charge);
        InitPositionRotations(MuzzleFlashes, ref MuzzleFlash);

        Sprite = GetComponent<SpriteRenderer>();
        if (Sprite && FlipSpriteForRotation)
        {
            // Sets the initial flip from the configured aim angle; Tick may later replace it from
            // the live aim direction.
            Sprite.flipX = HardPoint.aimAngle > 0.0f ? !StartFlip : StartFlip;
        }

        // Only lasers listen for beam shots; OnPoolSleep uses the same condition when removing the
        // listener.
        if (WeaponTemplate.type == WeaponType.Laser)
        {
            Weapons.OnLaserBeamFired.AddListener(OnLaserBeamFired);
        }
    }

    private void OnLaserBeamFired(WeaponSystem.LaserBeamShot laser)
    {
        if(laser.WeaponHardPoint == HardPoint)
        {
            // The beam length starts at the hardpoint's target offset and is cut to the first hit
            // that passes the filters below.
            float beamLength = laser.WeaponHardPoint.targetOffset;
            var hits = Physics2D.RaycastAll(laser.LaunchPosition, laser.LaunchVector, beamLength, 1 << LayerMask.NameToLayer("DamageLayer"));
            foreach (RaycastHit2D hit in hits) {

                if(hit.transform == null)
                    continue;

                VehicleCollisionEvent vce = hit.collider.GetComponent<VehicleCollisionEvent>();
                if (vce == null)
                    continue;

                if (vce.ParentVehicle == null)
                    continue;

                // Skips the vehicle this weapon is mounted on, and next, any player vehicle.
                if (vce.ParentVehicle.gameObject == Parent)
                    continue;

                if (vce.ParentVehicle != null && vce.ParentVehicle.Model.IsPlayer)
                    continue;
                
                // For example, a hit 250 units from the launch point cuts the beam to 250.
                beamLength = Vector3.Distance(hit.point, laser.LaunchPosition);
                // The shot itself is passed as the colliding object; the loop then breaks, so only
                // one vehicle is hit per shot.
                vce.ParentVehicle.Model.Controller.HandleCollision(laser);
                SpawnImpact(vce.ParentVehicle, hit.point);
                break;
            }

            if (LaserBeam != null)
            {
                // Stretches the beam sprite along y to the beam length: length 600 with a sprite 2
                // units tall gives scale.y = 600 / (2 * 100) = 3.
                var scale = LaserBeam.transform.localScale;
                scale.y = beamLength;
                scale.y /= LaserBeam.sprite.bounds.size.y * 100;
                LaserBeam.transform.localScale = scale;
            }
        }
    }

    /// <summary>
    /// Zeroes each renderer's alpha and records the baseline that UpdateSprites mirrors; with no
    /// renderers the arrays are left null.
    /// </summary>
    private void InitPositionRotations(SpriteRenderer[] renderers, ref PositionRotations positionRotations)
    {
        if (renderers == null || renderers.Length == 0)
            return;

        positionRotations.Positions = new Vector3[renderers.Length];
        positionRotations.Rotations = new float[renderers.Length];
        positionRotations.Animations = new SpriteAnimation[renderers.Length];

        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Color temp = renderers[i].color;
                temp.a = 0;
                renderers[i].color = temp;

                // May be null when a renderer has no SpriteAnimation in its hierarchy;
                // OnHardpointFired checks for that.
                positionRotations.Animations[i] = renderers[i].GetComponentInChildren<SpriteAnimation>();
                positionRotations.Positions[i] = renderers[i].transform.localPosition;
                positionRotations.Rotations[i] = renderers[i].transform.localRotation.eulerAngles.z;
            }
        }
    }

    private void OnHardpointFired(WeaponHardpointItem hardPoint)
    {
        if (hardPoint != HardPoint)
            return;

        App.Instance.Sound.Play(WeaponTemplate.SFXEvent);

        // NextShootTime from the hardpoint's state is the duration used for recoil, fades and
        // animation retiming below.
        float duration = Weapons.WeaponStateMap[hardPoint].NextShootTime;

        // Resetting first means a shot during an unfinished recoil doesn't push the weapon back
        // further each time.
        transform.localPosition = StartPosition;

        if (RecoilAmount > 0.0f)
        {
            // Moves along the current world up axis, then stores the resulting local position as
            // the recoil start.
            transform.position -= transform.up * RecoilAmount;
            recoilOrigin = transform.localPosition;
            recoilTimeRemaining = duration;
            recoilDuration = duration;
        }

        bool isLaser = WeaponTemplate.type == WeaponType.Laser;
        if (MuzzleFlashes != null && MuzzleFlashes.Length > 0)
        {
            // Laser weapons start no flash fade here, so their fade timers keep their previous
            // values.
            if (!isLaser)
            {
                muzzleFlashFadeDuration = muzzleFlashFadeTimeRemaining = duration;
            }

            for (int i = 0; i < MuzzleFlash.Animations.Length; i++)
            {
                SpriteAnimation spriteAnimation = MuzzleFlash.Animations[i];
                if (spriteAnimation != null)
                {
                    if (!spriteAnimation.LoopsInfinitely)
                    {
                        // Retimes a non-looping animation to play once over the duration: 8 frames
                        // over 0.5 gives 16 fps.
                        spriteAnimation.SetFPS(spriteAnimation.GetFrameCount() / duration);
                    }

                    spriteAnimation.Reset();
                }
            }
        }

        if (Charges != null && Charges.Length > 0)
        {
            // The charge fade waits 85% of the duration and runs over the last 15%: a duration of
            // 1.0 gives a 0.85 delay and a 0.15 fade.
            chargesFadeDuration = duration * 0.15f;
            chargesFadeTimeRemaining = chargesFadeDuration;
            chargesFadeDelayRemaining = duration - chargesFadeDuration;

            for (int i = 0; i < Charge.Animations.Length; i++)
            {
                SpriteAnimation spriteAnimation = Charge.Animations[i];
                if (spriteAnimation != null)
                {
                    // Unlike muzzle flashes, charge animations are retimed whether or not they
                    // loop.
                    spriteAnimation.SetFPS(spriteAnimation.GetFrameCount() / duration);
                    spriteAnimation.Reset();
                }
            }
        }
    }

    /// <summary>
    /// Impacts appear only on vehicles of another team, and they take the weapon's rotation.
    /// </summary>
    private void SpawnImpact(VehicleView otherVehicle, Vector3 point)
    {
        if (otherVehicle.Model.Team != Weapons.Team)
        {
            GameObject impactPrefab = ResourceCache.Load<GameObject>(BulletImpactPrefab);
            if (impactPrefab != null)
            {
                PooledGameObject impactInstance = Pool.TryGet(impactPrefab.gameObject);
                impactInstance.transform.position = point;
                impactInstance.transform.rotation = transform.rotation;
            }
        }
    }

    public void Tick(float deltaTime)
    {
        // Outside Playing, nothing is decremented, so aim, recoil and fades freeze instead of
        // finishing.
        if (Weapons.GameSession.State != GameSessionModel.GameState.Playing)
            return;

        if (Sprite != null)
        {
            // Hardpoints with no state entry skip aiming but still run recoil and fades.
            if(Weapons.WeaponStateMap.ContainsKey(HardPoint))
            {
                WeaponSystem.WeaponState state = Weapons.WeaponStateMap[HardPoint];
    
                // The following assumes the y axis points up and the x axis to the right
                float rotationRadians = Mathf.Atan2(-state.AimDirection.x, state.AimDirection.y);
                // The angle is measured from +y, counter-clockwise positive: aim (0,1) gives 0°,
                // (1,0) gives -90° and (-1,0) gives 90°.
                float rotationDegrees = rotationRadians * Mathf.Rad2Deg;

                // rotateParent turns the whole parent toward the aim instead of this sprite, and
                // skips flipping.
                if (HardPoint.rotateParent)
                {
                    Parent.transform.rotation = Quaternion.Euler(0, 0, rotationDegrees);
                }
                else
                {
                    if (AllowRotation)
                        Sprite.transform.rotation = Quaternion.Euler(0, 0, rotationDegrees);

                    if (FlipSpriteForRotation)
                    {
                        // A negative angle flips the sprite relative to its prefab state, and the
                        // flash and charge renderers are then mirrored to match.
                        Sprite.flipX = rotationDegrees < 0.0f ? !StartFlip : StartFlip;
                        UpdateSprites(MuzzleFlashes, MuzzleFlash);
                        UpdateSprites(Charges, Charge);
                    }
                }

                if(Reticle != null)
                {
                    if (HardPoint.targetType == TargetType.Input || HardPoint.launchType == LaunchType.Input)
                    {
                        // For input-driven targeting or launch, the reticle sits 1300 units above
                        // the runner's location.
                        Reticle.transform.position = Weapons.GameSession.InputController.Runner.Location + Vector2.up * 1300;
                    }
                }                
            }
        }

        if (recoilTimeRemaining > 0.0f)
        {
            transform.localPosition = Vector3.Lerp(recoilOrigin, StartPosition, View.Easing.OutQuad(recoilDuration - recoilTimeRemaining, recoilDuration));
            recoilTimeRemaining -= deltaTime;
        }

        if (muzzleFlashFadeTimeRemaining > 0.0f)
        {
            // Alpha runs from 1 toward 0; MuzzleFlashes is non-empty here, since this timer is
            // only set when it is.
            float alpha = Mathf.Lerp(1.0f, 0.0f, View.Easing.OutQuad(muzzleFlashFadeDuration - muzzleFlashFadeTimeRemaining, muzzleFlashFadeDuration));
            foreach (SpriteRenderer renderer in MuzzleFlashes)
            {
                Color temp = renderer.color;
                temp.a = alpha;
                renderer.color = temp;
            }

            muzzleFlashFadeTimeRemaining -= deltaTime;
        }

        // The charge fade starts on the tick after the delay reaches zero; Charges is non-empty
        // whenever these timers are set.
        if (chargesFadeDelayRemaining > 0.0f)
        {
            chargesFadeDelayRemaining -= deltaTime;
        }
        else if (chargesFadeTimeRemaining > 0.0f)
        {
            for (int i = 0; i < Charges.Length; i++)
            {
                SpriteRenderer renderer = Charges[i];

                Color temp = renderer.color;
                temp.a = Mathf.Lerp(1.0f, 0.0f, View.Easing.OutQuad(chargesFadeDuration - chargesFadeTimeRemaining, chargesFadeDuration));
                renderer.color = temp;
            }
            chargesFadeTimeRemaining -= deltaTime;
        }
    }

    /// <summary>
    /// Restores the recorded offsets when the flip matches the prefab and mirrors them otherwise,
    /// so x 0.3 becomes -0.3 and a rotation of 20 becomes -20; it needs the arrays
    /// InitPositionRotations filled.
    /// </summary>
    private void UpdateSprites(SpriteRenderer[] renderers, PositionRotations positionRotations)
    {
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].transform.localPosition = new Vector3(StartFlip == Sprite.flipX ? positionRotations.Positions[i].x : -positionRotations.Positions[i].x, positionRotations.Positions[i].y, positionRotations.Positions[i].z);
            renderers[i].transform.localRotation = Quaternion.Euler(0, 0, StartFlip == Sprite.flipX ? positionRotations.Rotations[i] : -positionRotations.Rotations[i]);
        }
    }

    GameObject IPoolableGameObject.gameObject
    {
        get
        {
            return base.gameObject;
        }
    }

    public void OnPoolAwake()
    {
        if (PooledObject == null)
            PooledObject = GetComponent<PooledGameObject>();
    }

    /// <summary>
    /// Undoes Init's subscriptions so a reused view stops getting this weapon system's events; it
    /// reads Weapons, so Init must have run.
    /// </summary>
    public void OnPoolSleep()
    {
        Weapons.OnHardpointFired.RemoveListener(OnHardpointFired);
        if (WeaponTemplate.type == WeaponType.Laser)
        {
            Weapons.OnLaserBeamFired.RemoveListener(OnLaserBeamFired);
        }
    }
}
