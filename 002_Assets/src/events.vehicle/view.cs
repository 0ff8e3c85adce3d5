/*
 * VehicleView builds and drives the on-screen form of a VehicleModel. MakeView takes a view from
 * the pool, calls Init, then attaches weapon views and armor. Init subscribes the view to the
 * model's buff, health, death, shield, active-state and game-state events, and those handlers
 * toggle buff effects, the health bar, the score popup, the shield and the damage sprites. Each
 * Tick copies the runner's position, tilts the sprite with lateral speed, resizes the damage
 * collider and ticks the weapons. OnPoolSleep undoes Init: it releases pooled children, removes
 * every listener and clears Model, so Init must run again before the view is reused.
 */
using System.Collections.Generic;
using DG.Tweening;
using pangolin;
using pangolin.Utility;
using UnityEngine;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.config;
using pelvotro.utils;

using UnityEngine.UI;
using System;

#pragma warning disable

    public class VehicleView : MonoBehaviour, ITickable, IPoolableGameObject
    {
        /// <summary>
        /// MakeView sets its local position from the vehicle body's weapon mount position, divided
        /// by 100.
        /// </summary>
        public Transform WeaponMountSprite;
        [SerializeField]
        private Color FlashColor = Color.red;
        /// <summary>
        /// While true, Tick overwrites the rotation every frame. OnStateChanged clears it so the
        /// stage-complete rotation tween is not overwritten.
        /// </summary>
        [SerializeField]
		private bool ShowLateralMovement = true;
        [SerializeField]
        private SpriteRenderer sprite;
        [SerializeField]
        private SpriteRenderer shadowSprite;
        [SerializeField]
        private bool IsBoss;
        [SerializeField]
        private bool FlashOnHit;
        /// <summary>
        /// Tick resizes it each frame from ColliderScale, the base size read from the prefab in
        /// MakeView.
        /// </summary>
        [SerializeField]
        private BoxCollider2D DamageCollider;
        [SerializeField]
        public SpriteRenderer LeagueDecal;
        public VehicleModel Model { get; private set; }
        public GameObjectPool Pool { get; private set; }
        public PooledGameObject PooledObject { get; private set; }

        /// <summary>
        /// Falls back to the SpriteRenderer on this object when none was assigned, and caches it.
        /// </summary>
        public SpriteRenderer Sprite
        {
            get
            {
                if (!sprite)
                {
                    sprite = GetComponent<SpriteRenderer>();
                }

                return sprite;
            }
        }

        public SpriteRenderer ShadowSprite
        {
            get { return shadowSprite; }
        }

        /// <summary>
        /// False once the model has been given a new InstanceId after Init, or after OnPoolSleep
        /// clears Model. VehicleCollisionEvent ignores collisions while this is false.
        /// </summary>
        public bool ModelValid
        {
            get { return Model != null && Model.InstanceId == modelInstanceId; }
        }

        // Hacky, we don't track the vehicle controller so we just use the
        // model instance id as an assumed unique identifier for a flock
        // which is pooled and reused.
        private uint modelInstanceId;

        /// <summary>
        /// Holds one pooled effect per buff template. Entries are released on death, on
        /// deactivation and on pool sleep.
        /// </summary>
        private Dictionary<BuffTemplate, PooledGameObject> BuffEffectsCache = new Dictionary<BuffTemplate, PooledGameObject>();
        private ProgressBar HealthProgress;

        private WorldTrackingUI HealthBarWorldTracker;

        private Text ScoreText;
        private WorldTrackingUI ScoreWorldTracker;
        private List<WeaponView> Weapons = new List<WeaponView>();
        public List<GameObject> DestructionLevels = new List<GameObject>();

		/// <summary>
		/// Current tilt in degrees. LateralAngleBlend is the velocity that Mathf.SmoothDamp carries
		/// between frames.
		/// </summary>
		private float TargetLateralAngle;
		private float LateralAngleBlend;
		private Vector2 ColliderScale;
		/// <summary>
		/// The font size the score text had when created. Crit sizing is computed from it so
		/// repeated crits do not compound.
		/// </summary>
		private float ScoreFontSize;
        private PooledGameObject ShieldInstance;
        /// <summary>
        /// The handlers are cached as delegates so that the instances added in Init are the ones
        /// removed in OnPoolSleep. The ?? creates each delegate only once per view, so later Inits
        /// reuse it.
        /// </summary>
        private Action<BuffTemplate> buffActivated;
        private Action<BuffTemplate> buffDeactivated;
        private Action<float, float> onHealthChanged;
        private Action<DamageSource> onDeath;
        private Action onShieldActivated;
        private Action onShieldDepleted;
        private Action<bool> onActiveChanged;
        private Action<GameSessionModel.GameState> onStateChanged;

        /// <summary>
        /// Loads the prefab at the model's current vehicle prefab path, takes an instance from the
        /// pool and initialises it. It then positions the weapon mount, adds a weapon view per
        /// usable hardpoint and adds armor when the model has an armor prefab path.
        /// </summary>
        public static VehicleView MakeView(VehicleModel model, GameObject parent, GameObjectPool pool)
        {
            string prefabName = model.GetCurrentVehiclePrefabPath();
            VehicleView viewPrefab = ResourceCache.Load<VehicleView>(prefabName);
            if (viewPrefab == null)
            {
                Debug.LogError("FAILED to load " + model.Template.prefab);
            }

            PooledGameObject pooledGameObject = pool.TryGet(viewPrefab.gameObject);
            if (parent)
            {
                // worldPositionStays is false, so the pooled object keeps its local transform
                // under the new parent.
                pooledGameObject.transform.SetParent(parent.transform, false);
            }

            VehicleView view = pooledGameObject.gameObject.GetComponent<VehicleView>();

            // Init runs first because it assigns Model and Pool and sets the league decal. The
            // event override then replaces that decal for event cars.
            view.Init(model, pool);
            if (model.IsEventCar())
            {
                view.OverrideEventVehicleLook();
            }
			// The size is read from the prefab, not from the instance. The instance's collider was
			// resized by Tick during any earlier use from the pool.
			view.ColliderScale = viewPrefab.DamageCollider.size;

			VehicleBodyConfig mountVehicleBodyConfig = model.GetVehicleBodyConfig();

			if(view.WeaponMountSprite != null) {

				VehicleTemplate vehicleTemplate = model.Template;

				Vector3 weaponMountPos = VehicleUtil.GetWeaponMountPosition(vehicleTemplate,mountVehicleBodyConfig);
				// Example: a mount position of (0, 50, 0) becomes a local position of (0, 0.5, 0).
				view.WeaponMountSprite.localPosition =  weaponMountPos/ 100.0f;
			}

			if (model.Template.weaponSystem != null)
			{
				// Hardpoint index i also selects the weapon and the body's hardpoint override.
				// Player vehicles that are not transformations skip hardpoints whose upgrade is
				// locked.
				for (int i = 0; i < model.Template.weaponSystem.weaponHardpoints.Length; ++i)
				{
					if (model.IsPlayer && !model.IsTransformation && !model.IsUpgradeUnlocked(model.Template.weaponSystem.weaponHardpoints[i].upgradeRef))
					{
						continue;
					}

					int weaponUpgradeLevel = model.GetUpgradeLevel(model.Template.weaponSystem.weaponHardpoints[i].upgradeRef);
					WeaponTemplate weaponTemplate = model.Weapons.GetWeapon(i, weaponUpgradeLevel);
					if (weaponTemplate != null)
					{
						WeaponView weaponView = WeaponView.MakeView(model.Weapons,
							model.Template.weaponSystem.weaponHardpoints[i],
							
							VehicleUtil.GetHardpointOverride(mountVehicleBodyConfig,i),
							weaponTemplate,
							view.gameObject,
							pool);

                        // Null weapon views are not kept, so the Tick and OnPoolSleep loops only
                        // see views that were created.
                        if(weaponView != null)
						    view.Weapons.Add(weaponView);
					}
				}
			}

			if (!string.IsNullOrEmpty(model.GetCurrentArmorPrefabPath()))
			{
                ArmorView.MakeView(model, view.gameObject, pool);
			}

            return view;
        }

		/// <summary>
		/// Uses the active event's template. If it has a decal sprite, that sprite is shown and
		/// optionally tinted from a hex string; otherwise the decal is hidden. Nothing happens
		/// without a LeagueDecal.
		/// </summary>
		private void OverrideEventVehicleLook()
		{
			EventTemplate data = GameConfigHandler.Instance.Data.GetEventDatabaseById(App.Instance.Profile.Events.ActiveEvent.ActiveEvent);

			if (LeagueDecal != null)
			{
				if (!string.IsNullOrEmpty(data.DecalSprite))
				{
					LeagueDecal.sprite = ResourceCache.Load<Sprite>(data.DecalSprite);
					LeagueDecal.gameObject.SetActive(true);

					if(!string.IsNullOrEmpty(data.DecalTint))
					{
						LeagueDecal.color = StringUtils.GetColorFromHexString(data.DecalTint);
					}
				}
				else 
				{
					LeagueDecal.gameObject.SetActive(false);
				}
			}
		}

        public virtual void Init(VehicleModel model, GameObjectPool pool)
        {
            Model = model;
            modelInstanceId = model.InstanceId;
            Pool = pool;
            
            if (!sprite)
            {
                sprite = GetComponent<SpriteRenderer>();
            }
            
            // Uniform x/y scale computed from the template's world size and the sprite's height in
            // world units.
            float worldScale = ViewManager.CalculateWorldScale(Model.Template.worldSize, Sprite.sprite.bounds.size.y);
            transform.localScale = new Vector3(worldScale, worldScale, 1f);

            Model.Buffs.OnBuffActivatedEvent.AddListener(buffActivated ?? (buffActivated = BuffActivated));
            Model.Buffs.OnBuffDeactivatedEvent.AddListener(buffDeactivated ?? (buffDeactivated = BuffDeactivated));
            Model.Health.OnHealthChanged.AddListener(onHealthChanged ?? (onHealthChanged = OnHealthChanged));
            Model.Health.OnDeath.AddListener(onDeath ?? (onDeath = OnDeath));
            Model.Health.OnShieldActivated.AddListener(onShieldActivated ?? (onShieldActivated = OnShieldActivated));
            Model.Health.OnShieldDepleted.AddListener(onShieldDepleted ?? (onShieldDepleted = OnShieldDepleted));
            Model.OnActiveChanged.AddListener(onActiveChanged ?? (onActiveChanged = OnActiveChanged));
            Model.GameSession.OnStateChanged.AddListener(onStateChanged ?? (onStateChanged = OnStateChanged));
            
            InitTrackers();
            InitDestruction();

            // The shield is a pooled child placed half the world size above the vehicle and kept
            // hidden until OnShieldActivated.
            if (!string.IsNullOrEmpty(Model.Template.shieldPrefab))
            {
                GameObject shieldPrefab = ResourceCache.Load<GameObject>(Model.Template.shieldPrefab);
                if (shieldPrefab != null)
                {
                    ShieldInstance = Pool.TryGet(shieldPrefab, transform);

                    ShieldInstance.transform.position = transform.position + new Vector3(0, Model.Template.worldSize * 0.5f, 0);
					ShieldInstance.transform.localScale = shieldPrefab.transform.localScale;
                    ShieldInstance.gameObject.SetActive(false);
                }
            }

            var vehicleBodyConfig = model.GetVehicleBodyConfig();

			// A body config with colours gets a material built from the sprite's shared material.
			// Without a body config, colours come from the template, the current skin id and the
			// livery.
			if (vehicleBodyConfig  != null ) {
				if (vehicleBodyConfig.colours != null) {
				Material mat = VehicleSpriteUtil.SetupColours(sprite.sharedMaterial, vehicleBodyConfig);
				if ( mat )sprite.material = mat;
				}

			} else {
				VehicleSpriteUtil.SetupColours(Sprite, Model.Template, Model.Definition.GetCurrentSkinId(), Model.Definition.CurrentLivery);
			}

            gameObject.SetActive(Model.IsActive);

            if (!string.IsNullOrEmpty(Model.Template.SFXLoop))
            {
                App.Instance.Sound.Play(Model.Template.SFXLoop);
            }

            // Every decal first shows the gang icon of the profile's league tier. MakeView may
            // replace it afterwards for event cars.
            if (LeagueDecal != null)
            {
                LeagueRoomTemplate leagueRoom = GameConfigHandler.Instance.GetLeagueRoom(App.Instance.Profile.LeagueTier);
                LeagueDecal.sprite = ResourceCache.Load<Sprite>(leagueRoom.GangIcon);
            }
        }

        /// <summary>
        /// Only the player reacts. At stage complete it stops lateral tilting and rotates to -50
        /// degrees over 1.15 s, after a 0.4 s delay.
        /// </summary>
        private void OnStateChanged(GameSessionModel.GameState state)
        {
            if (Model.IsPlayer && state == GameSessionModel.GameState.StageComplete)
            {
                ShowLateralMovement = false;
                transform.DORotate(new Vector3(0,0,-50), 1.15f).SetDelay(0.4f).SetEase(Ease.InOutQuad); 
            }
        }

        private void OnActiveChanged(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// Because the view is pooled, damage objects left from an earlier use are destroyed first.
        /// One hidden child is then created per template destruction level, in the same order, so
        /// OnHealthChanged can index both lists with the same i.
        /// </summary>
        private void InitDestruction()
        {
            if (DestructionLevels.Count > 0)
            {
                for (int i = 0; i < DestructionLevels.Count; i++)
                {
                    DestroyObject(DestructionLevels[i]);
                }

                DestructionLevels.Clear();
            }

            if (Model.Template.destruction != null)
            {
                foreach (var destructionItem in Model.Template.destruction.destructionLevels)
                {
                    GameObject prefab = Instantiate(ResourceCache.Load<GameObject>(destructionItem.prefab));
                    prefab.transform.SetParent(transform, false);
                    prefab.SetActive(false);

                    DestructionLevels.Add(prefab);
                }
            }
        }

        /// <summary>
        /// Non-player vehicles get a health bar from the root UI pool on the bottom layer, hidden
        /// until damaged. A score tracker is created only when the session has an active vehicle.
        /// It is kept across pool cycles, retracked on each Init and hidden until death.
        /// </summary>
        private void InitTrackers()
        {
            // don't track the model for the player, it will move along the plane naturally
            if (HealthBarWorldTracker == null && !Model.IsPlayer)
            {
                // Bosses use a separate health bar prefab.
                WorldTrackingUI prefab = ResourceCache.Load<WorldTrackingUI>(IsBoss ? "UIPrefabs/HealthBarPrefabBoss" : "UIPrefabs/HealthBarPrefab");

                HealthBarWorldTracker = App.Instance.RootUI.Pool.TryGetC<WorldTrackingUI>(prefab, App.Instance.RootUI.BottomLayer);
                HealthBarWorldTracker.transform.localScale = new Vector3(1f, 1f, 1f);
                HealthBarWorldTracker.Track(transform, Vector2.zero, Vector3.zero);

                HealthProgress = HealthBarWorldTracker.GetComponentInChildren<ProgressBar>();
            }

            if (HealthBarWorldTracker != null)
            {
                HealthBarWorldTracker.gameObject.SetActive(false);
            }
            
            if (Model.GameSession.ActiveVehicle != null)
            {
                if (ScoreWorldTracker == null)
                {
                    WorldTrackingUI prefab = ResourceCache.Load<WorldTrackingUI>("UIPrefabs/ScorePrefab");

                    ScoreWorldTracker = Pool.TryGetC<WorldTrackingUI>(prefab, App.Instance.RootUI.BottomLayer);
                    ScoreWorldTracker.transform.localScale = new Vector3(1f, 1f, 1f); 
                    ScoreText = ScoreWorldTracker.GetComponentInChildren<Text>();

                    ScoreFontSize = ScoreText.fontSize;
                }

                ScoreWorldTracker.Track(transform, Vector2.zero, Vector3.zero);
                ScoreWorldTracker.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Score is pointsValue times the active vehicle's ScoreModifier, truncated: 150 × 1.5
        /// gives 225. The popup appears only for a positive score. Buff effects are released here
        /// as well as in OnPoolSleep.
        /// </summary>
        private void OnDeath(DamageSource damageSource)
        {
            long score = (long)(Model.Template.pointsValue * Model.GameSession.ActiveVehicle.Buffs.ScoreModifier);

            if (ScoreText != null && score > 0)
            {
                ScoreWorldTracker.gameObject.SetActive(true);

                bool crit = Model.GameSession.ActiveVehicle.Buffs.Critical;
                ScoreText.color = crit ? new Color32(76, 202, 255, 255) : new Color32(255, 255, 255, 255);
                // A crit scales the stored size by 1.35 and rounds it, so 20 becomes 27.
                ScoreText.fontSize = crit ? Mathf.RoundToInt(ScoreFontSize * 1.35f) : Mathf.RoundToInt(ScoreFontSize);
                ScoreText.text = string.Format("+{0}", ScoreTracker.GetCommaShortenedScore(score));
                // Called after the text is set, once the score popup has been shown.
                ScoreWorldTracker.LoseTracking();
            }

            // Release all pooled buff effects.
            foreach (KeyValuePair<BuffTemplate, PooledGameObject> item in BuffEffectsCache)
            {
                if (item.Value != null)
                {
                    item.Value.Release();
                }
            }

            BuffEffectsCache.Clear();
        }

        /// <summary>
        /// The flash only runs for a positive change. The sprite is set to white first, so the
        /// From() tween goes from FlashColor back to white even if an earlier flash was still
        /// running.
        /// </summary>
        private void OnHealthChanged(float newHealth, float change)
        {
            if (change > 0 && FlashOnHit)
            {
                Sprite.color = Color.white;

                Sprite.DOColor(FlashColor, 0.15f).SetEase(Ease.InOutQuad).From();
            }
            
            // The health bar appears once health drops below full and is updated from then on.
            if (Model.Health.HealthPercentage < 1 && HealthBarWorldTracker != null)
            {
                HealthBarWorldTracker.gameObject.SetActive(true);
                HealthBarWorldTracker.UpdateTracking();
                HealthProgress.Value = Model.Health.HealthPercentage;
            }

            if (Model.Template.destruction != null)
            {
                // Each level shows only while health is in (min, max]. With 0.25–0.5, a level is
                // shown at 0.5 but hidden at 0.25. This relies on DestructionLevels matching the
                // template's level count, which InitDestruction sets up.
                for (int i = 0; i < Model.Template.destruction.destructionLevels.Length; i++)
                {
                    float healthPercentage = Model.Health.HealthPercentage;
                    DestructionItem destructionItem = Model.Template.destruction.destructionLevels[i];
                    DestructionLevels[i].SetActive(healthPercentage > destructionItem.minHealthThreshold && healthPercentage <= destructionItem.maxHealthThreshold);
                }
            }
        }

        private void BuffActivated(BuffTemplate buff)
        {
            // Don't double apply buffs unless they're stackable.
            if (buff.lifeTimeType != BuffLifetimeType.SingleUse && BuffEffectsCache.ContainsKey(buff))
            {
                return;
            }

            if (!string.IsNullOrEmpty(buff.effect))
            {
                // A buff with no effect path, an effect that fails to load or an empty pool result
                // adds nothing to the cache.
                GameObject buffEffect = ResourceCache.Load<GameObject>(buff.effect);
                if (buffEffect == null)
                {
                    return;
                }

                PooledGameObject effect = Pool.TryGet(buffEffect, transform);
                if (effect == null)
                {
                    return;
                }

                effect.transform.localScale = buffEffect.transform.localScale;
                // Raised by the world size × 0.005, so a size of 200 places the effect 1 unit up.
                effect.transform.localPosition = new Vector3(0, Model.Template.worldSize * 0.005f, 0);
                BuffEffectsCache[buff] = effect; // store a copy to prevent duplication if the template is activated multiple times in sequence
            } 
        }

        /// <summary>
        /// Ignores buffs that have no cached effect.
        /// </summary>
        private void BuffDeactivated(BuffTemplate buff)
        {
            if (!BuffEffectsCache.ContainsKey(buff))
            {
                return;
            }

            // Only deactivate buffs that the model is sure it's unapplied.
            if (Model.Buffs.GetStackCount(buff) > 1)
            {
                return;
            }
            
            PooledGameObject effect = BuffEffectsCache[buff];
            effect.Release();

            BuffEffectsCache.Remove(buff);
        }

        /// <summary>
        /// Drives the view from the model each frame, and is skipped once OnPoolSleep has cleared
        /// Model.
        /// </summary>
        public void Tick(float deltaTime)
        {
            // The Model could be destroyed whilst this view is still alive.
            // Guard against this scenario.
            if (this == null || transform == null || Model == null || Model.Runner == null)
            {
                return;
            }

            // The runner's Position becomes x and its Distance becomes y.
            transform.position = new Vector3(Model.Runner.Position, Model.Runner.Distance, 0);

			if (ShowLateralMovement) {
				// Lateral speed is divided by 15, clamped to [-1, 1] and multiplied by 5, so the
				// tilt never exceeds ±5 degrees. A speed of 7.5 gives a 2.5 degree target, reached
				// over about 0.05 s.
				TargetLateralAngle = Mathf.SmoothDamp (TargetLateralAngle, Mathf.Clamp (Model.Runner.LateralSpeed / 15f, -1f, 1f) * 5f, ref LateralAngleBlend, 0.05f);
				transform.rotation = Quaternion.Euler (0, 0, TargetLateralAngle);
			}

			if (DamageCollider != null && Model.Buffs != null)
			{
				// A CollisionScaleModifier of 0.5 halves the base size each frame, and a modifier
				// of 1 restores it.
				DamageCollider.size = ColliderScale * Model.Buffs.CollisionScaleModifier;
			}

            if (Weapons != null)
            {
                for (int i = 0; i < Weapons.Count; ++i)
                {
                    if (Weapons[i] == null)
                    {
                        continue;
                    }

                    Weapons[i].Tick(deltaTime);
                }
            }
        }

        /// <summary>
        /// Places a pooled explosion at the vehicle's current position. The explosion sound plays
        /// only when the prefab loaded.
        /// </summary>
        public void Explode()
        {
            if (string.IsNullOrEmpty(Model.Template.explosionPrefab))
            {
                return;
            }

            GameObject prefab = ResourceCache.Load<GameObject>(Model.Template.explosionPrefab);
            if(prefab == null)
            {
                Debug.LogError("FAILED to load explosion " + Model.Template.explosionPrefab);
            } else {
				var pickup = Pool.TryGet(prefab);
				pickup.transform.position = transform.position;
				if (!string.IsNullOrEmpty (Model.Template.explosionSfx)) {
					App.Instance.Sound.Play (Model.Template.explosionSfx);
				}
			}
        }

        /// <summary>
        /// Caches the PooledGameObject on this object once, for use when it is pooled again.
        /// </summary>
        public void OnPoolAwake()
        {
            if (PooledObject == null)
            {
                PooledObject = GetComponent<PooledGameObject>();
            }
        }

        /// <summary>
        /// Releases weapon views through their own pooled objects, buff effects and the health
        /// tracker, then stops the loop sound and removes every listener. Model is cleared last
        /// because every step before it reads Model. The score tracker is kept for the next Init.
        /// </summary>
        public void OnPoolSleep()
        {
            foreach (WeaponView view in Weapons)
            {
                view.PooledObject.Release();
            }

            Weapons.Clear();

            foreach (KeyValuePair<BuffTemplate, PooledGameObject> item in BuffEffectsCache)
            {
                if (item.Value != null)
                {
                    item.Value.Release();
                }
            }

            BuffEffectsCache.Clear();

            ReleaseHealthTracker();

            if (!string.IsNullOrEmpty(Model.Template.SFXLoop))
            {
                App.Instance.Sound.Stop(Model.Template.SFXLoop);
            }
            
            Model.Buffs.OnBuffActivatedEvent.RemoveListener(buffActivated);
            Model.Buffs.OnBuffDeactivatedEvent.RemoveListener(buffDeactivated);
            Model.Health.OnHealthChanged.RemoveListener(onHealthChanged);
            Model.Health.OnDeath.RemoveListener(onDeath);
            Model.Health.OnShieldActivated.RemoveListener(onShieldActivated);
            Model.Health.OnShieldDepleted.RemoveListener(onShieldDepleted);
            Model.GameSession.OnStateChanged.RemoveListener(onStateChanged);
            Model.OnActiveChanged.RemoveListener(onActiveChanged);

            Model = null;
        }

        /// <summary>
        /// Both trackers sit under the UI bottom layer, not under this object, so they are released
        /// here.
        /// </summary>
        private void OnDestroy()
        {
            ReleaseHealthTracker();
			ReleaseScoreTracker();
        }
        
        private void ReleaseScoreTracker()
        {
			if (ScoreWorldTracker) {
				ScoreWorldTracker.Release();
				ScoreWorldTracker = null;
			}
        }

        private void ReleaseHealthTracker()
        {
            if (HealthBarWorldTracker != null)
            {
                HealthBarWorldTracker.Release();
                HealthBarWorldTracker = null;
            }
        }

        /// <summary>
        /// Hides the shield created in Init, if the template had one.
        /// </summary>
        private void OnShieldDepleted()
        {
            if (ShieldInstance != null)
            {
                ShieldInstance.gameObject.SetActive(false);
            }
        }

        private void OnShieldActivated()
        {
            if (ShieldInstance != null)
            {
                ShieldInstance.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Explicit interface implementation that returns the MonoBehaviour's own gameObject.
        /// </summary>
        GameObject IPoolableGameObject.gameObject
        {
            get { return base.gameObject; }
        }
    }
