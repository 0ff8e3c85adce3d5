/*
 * Runs one race session in a Unity scene. CreateGame builds a GameSessionModel and subscribes to
 * its entity and state events. It then creates the view manager and camera, and initialises the
 * input, world builder, rival tracker, AI spawner, pickup spawner and score tracker one frame
 * apart. Finally it spawns the player, loads HUDs and overlays, and sets the Starting state.
 * RunGame must run after CreateGame finishes: it loops frame by frame through Starting, Playing,
 * Continue, StageComplete and the end states, calling a matching update method for each. Created
 * and destroyed events keep two lists of entity controllers in step with the session, and those
 * controllers are ticked during play and stage completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using DG.Tweening;
using UnityEngine;

public class GameRunner : MonoBehaviour
{
	/// <summary>
	/// Set only in CreateGame. The other methods use it without a null check, so they depend on
	/// CreateGame having run first.
	/// </summary>
	public GameSessionModel GameSession { get; private set; }
	private ViewManager ViewManager;
	private ICameraController CameraController;

	/// <summary>
	/// SmoothDamp velocity for the buff difficulty bonus. It has to persist between frames or the
	/// damping restarts every frame.
	/// </summary>
	private float difficultyBonusVelocity;
	private float difficultyModifierVelocity;
	/// <summary>
	/// Ticked in insertion order: the session systems added by CreateGame come first, then entity
	/// controllers appended by the created handlers.
	/// </summary>
	private List<ITickable> TickableEntities = new List<ITickable>();
	/// <summary>
	/// The same entity controllers, which each get a TryDestroy call after the tick pass.
	/// </summary>
	private List<ITickableDestroyable> TickableDestroyableEntities = new List<ITickableDestroyable>();
	/// <summary>
	/// Built at the start of RunGame and passed as the same instance to both AddBuff and RemoveBuff
	/// by the cheat toggles.
	/// </summary>
	private BuffTemplate invulnerableTemplate;

	/// <summary>
	/// Yields one frame after each system is initialised, spreading setup across frames. The caller
	/// should drive it to completion before starting RunGame.
	/// </summary>
	public IEnumerator CreateGame(PlayerProfile player, IPangolinCoroutineRunner coroutineRunner, PlayerBuffTemplate[] playerBuffTemplates, App.RaceSettingOverrides raceSettingOverride = null)
	{
		// ensure sane time scale
		Time.timeScale = 1.0f;

		// Listeners are attached before any system exists, so entities created during the Init
		// calls or SpawnPlayer below reach the tickable lists.
		GameSession = new GameSessionModel(player, playerBuffTemplates, raceSettingOverride);
		GameSession.OnRoadChunkCreated.AddListener(OnRoadChunkCreated);
		GameSession.OnRoadChunkDestroyed.AddListener(OnRoadChunkDestroyed);
		GameSession.OnRoadOverlayCreated.AddListener(OnRoadOverlayCreated); 
		GameSession.OnRoadOverlayDestroyed.AddListener(OnRoadOverlayDestroyed);
		GameSession.OnVehicleCreated.AddListener(OnVehicleCreated);
		GameSession.OnVehicleDestroyed.AddListener(OnVehicleDestroyed);
		GameSession.OnDroneCreated.AddListener(OnDroneCreated);
		GameSession.OnDroneDestroyed.AddListener(OnDroneDestroyed);
		GameSession.OnProjectileCreated.AddListener(OnProjectileCreated);
		GameSession.OnProjectileDestroyed.AddListener(OnProjectileDestroyed);
		GameSession.OnPickupCreated.AddListener(OnPickupCreated);
		GameSession.OnPickupDestroyed.AddListener(OnPickupDestroyed);
		GameSession.OnObstacleCreated.AddListener(OnObstacleCreated);
		GameSession.OnObstacleDestroyed.AddListener(OnObstacleDestroyed);
		GameSession.OnStateChanged.AddListener(OnStateChanged);
		GameSession.OnPlayerSpawned.AddListener(OnPlayerSpawned);

		// The view manager gets its own GameObject, created with the component already attached,
		// and is bound to the session before any entity spawns.
		GameObject ViewManagerGO = new GameObject("ViewManager", new Type[] { typeof(ViewManager) });
		ViewManager = ViewManagerGO.GetComponent<ViewManager>();
		ViewManager.Init(GameSession);
		CameraController = new FixedCameraController(GameSession, Camera.main, null);

		GameSession.InputController = new PlayerInputController();
		// Used below only to give the rival tracker the league room.
		var networkManager = App.Instance.Network;
		GameSession.InputController.Init(GameSession);
		// Added first, so input is ticked before every other system each playing frame.
		TickableEntities.Add(GameSession.InputController);
		yield return null;

		GameSession.WorldBuilderStrategy = new WorldBuilderStrategy();
		GameSession.RivalTracking = new RivalTracker();
		GameSession.AIVehicleSpawnStrategy = new AIVehicleSpawnStrategy();
		GameSession.PickupSpawnStrategy = new PickupSpawnerStrategy();

		GameSession.WorldBuilderStrategy.Init(GameSession);
		TickableEntities.Add(GameSession.WorldBuilderStrategy);
		yield return null;

		GameSession.RivalTracking.Init(GameSession, networkManager.LeagueRoom);
		TickableEntities.Add(GameSession.RivalTracking);
		yield return null;

		GameSession.AIVehicleSpawnStrategy.Init(GameSession, coroutineRunner);
		TickableEntities.Add(GameSession.AIVehicleSpawnStrategy);
		yield return null;

		GameSession.PickupSpawnStrategy.Init(GameSession);
		TickableEntities.Add(GameSession.PickupSpawnStrategy);
		yield return null;

		GameSession.ScoreTracking = new ScoreTracker();
		GameSession.ScoreTracking.Init(GameSession);
		TickableEntities.Add(GameSession.ScoreTracking);
		yield return null;

		// Spawn player
		GameSession.SpawnPlayer();
		yield return null;

		// Tick World building strategy once to force initial road tiles to appear
		yield return null;

		// Load the HUDs and Overlays
		LoadHUDs();
		LoadOverlays();

		// HUDs and overlays are loaded before this call, so they exist when the session enters
		// Starting.
		GameSession.SetState(GameSessionModel.GameState.Starting);
		yield return null;
	}

	/// <summary>
	/// Only Finished is handled, which pushes the end-of-race stats once per transition into that
	/// state.
	/// </summary>
	private void OnStateChanged(GameSessionModel.GameState state)
	{
		switch (state)
		{
			case GameSessionModel.GameState.Finished:
				{
					PushEndGameStats();
				}
				break;
		}
	}

	/// <summary>
	/// Each prefab is loaded from a Resources path, added under the root UI and bound to the
	/// session.
	/// </summary>
	private void LoadHUDs()
	{
		this.LoadHUD<StartingHUD>("UIPrefabs/HUD/StartingHUD");
		this.LoadHUD<PlayingHUD>("UIPrefabs/HUD/PlayingHUD");
		this.LoadHUD<StageClearedHUD>("UIPrefabs/HUD/StageClearedHUD");
		this.LoadHUD<ContinueHUD>("UIPrefabs/HUD/ContinueHUD");
		this.LoadHUD<MissionHUD>("UIPrefabs/HUD/MissionHUD");
		this.LoadHUD<FinishedHUD>("UIPrefabs/HUD/FinishedHUD");
	}

	private void LoadOverlays()
	{
		this.LoadOverlay<OverlayWidget>("UIPrefabs/HUD/ScreenFlashOverlay");
		this.LoadOverlay<MissionCompleteOverlay>("UIPrefabs/HUD/MissionCompleteOverlay");

		// These overlays depend on feature flags; the league boss and next-zone overlays are
		// loaded regardless.
		if (FeatureFlags.Bosses)
		{
			this.LoadOverlay<BossOverlay>("UIPrefabs/HUD/BossOverlay");
		}
		this.LoadOverlay<LeagueBossOverlay>("UIPrefabs/HUD/LeagueBossOverlay");

		if (FeatureFlags.Rivals)
		{
			this.LoadOverlay<RivalAppearsOverlay>("UIPrefabs/HUD/RivalAppearsOverlay");
		}

		this.LoadOverlay<NextZoneOverlay>("UIPrefabs/HUD/NextZoneOverlay");

		if (FeatureFlags.Transformations)
		{
			this.LoadOverlay<TransformationOverlay>("UIPrefabs/HUD/TransformationOverlay");
			this.LoadOverlay<TransformationEndOverlay>("UIPrefabs/HUD/TransformationEndOverlay");
		}
	}

	private void LoadHUD<T>(string name)
			where T : BaseHUD
	{
		// Resources.Load<T> returns null unless a prefab at this path carries a component of type
		// T.
		App.Instance.RootUI.AddPrefabToHud<T>(Resources.Load<T>(name)).Init(GameSession);
	}

	private void LoadOverlay<T>(string name)
			where T : OverlayWidget
	{
		App.Instance.RootUI.AddPrefabToHud<T>(Resources.Load<T>(name)).Init(GameSession);
	}

	protected void OnDestroy()
	{
		// Every access here goes through GameSession, which must already be set by CreateGame.
		GameSession.OnRoadChunkCreated.RemoveListener(OnRoadChunkCreated);
		GameSession.OnRoadChunkDestroyed.RemoveListener(OnRoadChunkDestroyed);
		GameSession.OnRoadOverlayCreated.RemoveListener(OnRoadOverlayCreated); 
		GameSession.OnRoadOverlayDestroyed.RemoveListener(OnRoadOverlayDestroyed);
		GameSession.OnVehicleCreated.RemoveListener(OnVehicleCreated);
		GameSession.OnVehicleDestroyed.RemoveListener(OnVehicleDestroyed);
		GameSession.OnDroneCreated.RemoveListener(OnDroneCreated);
		GameSession.OnDroneDestroyed.RemoveListener(OnDroneDestroyed);
		GameSession.OnProjectileCreated.RemoveListener(OnProjectileCreated);
		GameSession.OnProjectileDestroyed.RemoveListener(OnProjectileDestroyed);
		GameSession.OnPickupCreated.RemoveListener(OnPickupCreated);
		GameSession.OnPickupDestroyed.RemoveListener(OnPickupDestroyed);
	}

	public IEnumerator RunGame()
	{
		Logger.LogCh("Game", "RunGame Start");


		// The event vehicle's material is only prepared when the player has an active event.
		if (GameSession.Player.Events.ActiveEvent != null)
		{
			SetCurrentEventVehicleSharedMaterial();
		}
		CalculateEstimatedScores();

		// fire off the ready event
		GameSession.Player.EventBus.Fire(new GameReadyEvent{gameSessionModel = GameSession});

		// The first loop waits for other code to move the state out of Starting. Meanwhile only
		// the world builder, the active vehicle and the visuals are ticked.
		while (GameSession.State == GameSessionModel.GameState.Starting)
		{
			GameStartingUpdate();
			yield return null;
		}

		// Setup for performance logging.
		FramerateRecorder recorder = gameObject.AddMissingComponent<FramerateRecorder>();
		// Credits earned resources to the player's stats while racing; the listener is removed
		// after the race loop ends.
		GameSession.SessionResources.EventBus.AddListener<ResourceAddedEvent>(OnResourceAdded, null);

		// start the race

		GameSession.StartTime = Time.time;
		GameSession.DriveTime = 0f;

		// These cheat flags are kept as locals across frames and passed by ref, so
		// CheckFastForwardMode can compare against the previous frame.
		bool fastForwardMode = false;
		bool invulnerableMode = false;
		invulnerableTemplate = MakeInvulnerableBuff();

		GameSession.Player.RaceBoosts.ApplySelectedBoosts(GameSession);

		// One pass per life or stage. The loop repeats when a continue or a stage completion
		// returns the state to Playing.
		while (GameSession.State == GameSessionModel.GameState.Playing)
		{
			// Start logging frame rate.
			recorder.Reset();
			recorder.enabled = true;
			// Exits when the state leaves Playing or the player vehicle dies, whichever happens
			// first.
			while (GameSession.State == GameSessionModel.GameState.Playing)
			{
				GamePlayingUpdate(ref fastForwardMode, ref invulnerableMode);

				if (!GameSession.PlayerVehicle.Health.IsAlive)
				{
					break;
				}
				yield return null;
			}
			recorder.enabled = false;
			// Frame stats cover only the stretch since the Reset above, so each life or stage is
			// reported separately.
			var stats = recorder.GetStats(null);
			LogSetup.SendPerformanceData("gamefps", stats);

			if (!GameSession.PlayerVehicle.Health.IsAlive)
			{
				GameSession.Player.Stats.Add(StatType.TimesDied, 1, null);
			}
			// The fast-forward cheat or the stage-complete tween may have left the time scale
			// changed.
			Time.timeScale = 1.0f;

			// Still Playing here means the inner loop broke on the player's death.
			if (GameSession.State == GameSessionModel.GameState.Playing)
			{
				// Waits one second after the death before deciding on a continue.
				yield return new WaitForSeconds(1.0f);

				var continueCost = GameSession.GetCurrentContinueCost();

				// show continue screen
				if (GameSession.HasContinuesLeft && (GameSession.Player.Resources.CanAfford(continueCost) || InsufficentFundsDialog.CanPromptPurchase(continueCost)))
				{
					// Continue is offered only when continues remain and the player can either pay
					// or be prompted to buy. The loop keeps rendering until the UI changes the
					// state.
					GameSession.SetState(GameSessionModel.GameState.Continue);
					while (GameSession.State == GameSessionModel.GameState.Continue)
					{
						RaceEndUpdate();
						yield return null;
					}

					// don't log or play if the user didn't go through with the continue purchase
					if (GameSession.State == GameSessionModel.GameState.Playing)
					{
						GameSession.Player.Stats.Add(StatType.Continues, 1, null);
						GameSession.Player.RaceBoosts.ApplySelectedBoostsForContinue(GameSession);
					}

				}
				else
				{
					// With no continue possible the race ends. Finished triggers PushEndGameStats
					// through OnStateChanged and also ends the outer loop.
					GameSession.SetState(GameSessionModel.GameState.Finished);
				}
			}
			else if (GameSession.State == GameSessionModel.GameState.StageComplete)
			{
				// Sets up the stage-clear effects once, then ticks until the state leaves
				// StageComplete. Returning to Playing repeats the outer loop.
				StageCompleteStart();
				while (GameSession.State == GameSessionModel.GameState.StageComplete)
				{
					StageCompleteUpdate();
					yield return null;
				}
			}
		}

		GameSession.SessionResources.EventBus.RemoveListener<ResourceAddedEvent>(OnResourceAdded);

		PangolinAnalytics.TrackRaceEnd(GameSession);
		pelvotro.pangolin.Analytics.PangolinAppsFlyerAnalytics.TrackRaceEnd(GameSession.Player);

		// After the race, only visuals are updated while any of the three end states is active.
		while (GameSession.State == GameSessionModel.GameState.Missions || GameSession.State == GameSessionModel.GameState.Interstitial || GameSession.State == GameSessionModel.GameState.Finished)
		{
			RaceEndUpdate();
			yield return null;
		}

		invulnerableTemplate = null;

		Logger.LogCh("Game", "RunGame End");
	}

	/// <summary>
	/// TickableEntities is not ticked here, so the spawners, rival tracking and score tracking stay
	/// idle until Playing.
	/// </summary>
	private void GameStartingUpdate()
	{
		var dt = Time.deltaTime;

		if (GameSession.WorldBuilderStrategy != null)
		{
			GameSession.WorldBuilderStrategy.Tick(dt);
		}

		if (GameSession.ActiveVehicle != null)
		{
			GameSession.ActiveVehicle.Controller.Tick(dt);
		}
		ViewManager.Tick(dt);
		CameraController.LateTick(dt);
	}

	/// <summary>
	/// Per frame, in order: cheats, then entity and session logic, then deferred destruction, then
	/// views and camera, then the difficulty values from the active zone.
	/// </summary>
	private void GamePlayingUpdate(ref bool fastForwardMode, ref bool invulnerableMode)
	{
		CheckFastForwardMode(ref fastForwardMode, ref invulnerableMode, invulnerableTemplate);

		if (App.CheatKeyDown(KeyCode.K))
		{
			GameSession.ActiveVehicle.Health.Kill(new DamageSource{type = "UNITY_K", id = "KEY"}, true);
		}

		// game logic update
		var tickTime = Time.deltaTime;
		GameSession.DriveTime += tickTime;

		// Milliseconds, truncated: a 0.0167 s frame adds (long)16.7 = 16.
		GameSession.Player.Stats.Add(StatType.TimeRacing, (long)(tickTime * 1000), null);

		TickAllEntities(tickTime);

		GameSession.Tick(tickTime);

		// Runs after every logic tick of the frame and before the views update.
		GameSession.DestroyDeferred();

		// visual update
		ViewManager.Tick(tickTime);
		CameraController.LateTick(tickTime);

		var zoneTemplate = GameSession.ActiveZoneTemplate;

		// With speedDifficultyIncreaseFactor 0.01 this is 1 + 0.5 = 1.5, which caps the increase
		// added at the scaling step below.
		float speedDifficultyMaxIncrease = 1f + (zoneTemplate.speedDifficultyIncreaseFactor * 50f);

		// Both values ease toward the vehicle's current buff values with a 0.2 s smoothing time.
		GameSession.BuffDifficultyBonus = Mathf.SmoothDamp (GameSession.BuffDifficultyBonus, GameSession.ActiveVehicle.Buffs.DifficultyBonus, ref difficultyBonusVelocity, 0.2f);
		GameSession.BuffDifficultyModifier = Mathf.SmoothDamp (GameSession.BuffDifficultyModifier, GameSession.ActiveVehicle.Buffs.DifficultyModifier, ref difficultyModifierVelocity, 0.2f);

		if (GameSession.BossVehicle != null)
		{
			// While a boss is present all scaling is frozen. The multiplier is set back to 1 only
			// if it has fallen to zero or below, as the stage-complete tween leaves it.
			if (GameSession.SpeedDifficultyMultiplier <= 0f) GameSession.SpeedDifficultyMultiplier = 1.0f;
		}
		else
		{
			// enemy health
			if (zoneTemplate.enemyDifficulty == DifficultyType.Scaling)
			{
				GameSession.EnemyDifficultyScaling += tickTime;
				// Factor raised to one plus the seconds accumulated: with factor 1.01, after 9 s
				// this gives 1.01^10 ≈ 1.105.
				GameSession.EnemyPowerMultiplier = Mathf.Pow(zoneTemplate.enemyDifficultyFactor, 1f + GameSession.EnemyDifficultyScaling);
			}
			else if (zoneTemplate.enemyDifficulty == DifficultyType.Fixed)
			{
				GameSession.EnemyPowerMultiplier = zoneTemplate.enemyDifficultyFixed;
			}

			if (zoneTemplate.speedDifficulty == DifficultyType.Scaling)
			{
				GameSession.SpeedDifficultyScaling += tickTime;
				// Grows with EnemyDifficultyScaling. For example, factor 0.01 after 20 s gives 1 +
				// min(0.2, 1.5) = 1.2.
				GameSession.SpeedDifficultyMultiplier = 1f + Mathf.Min(zoneTemplate.speedDifficultyIncreaseFactor * GameSession.EnemyDifficultyScaling, speedDifficultyMaxIncrease);
			}
			else if (zoneTemplate.speedDifficulty == DifficultyType.Fixed)
			{
				GameSession.SpeedDifficultyMultiplier = zoneTemplate.speedDifficultyFixed;
			}

			// vehicle spawning
			GameSession.VehicleWeightingScale += tickTime;
			// Rises by 1 for every 150 seconds of boss-free play.
			GameSession.NextZoneTraveller += (1f / 150f) * tickTime;
		}

		if (App.CheatKeyDown(KeyCode.N))
		{
			GameSession.NextZoneTraveller += 1;
		}
	}

	private void TickAllEntities(float deltaTime)
	{
		for (int i = 0; i < TickableEntities.Count; i++)
		{
			var tickable = TickableEntities[i];
			tickable.Tick(deltaTime);
		}

		// Iterates backwards, so if a TryDestroy call leads to its entry being removed from this
		// list, the remaining indices stay valid.
		for (int i = TickableDestroyableEntities.Count - 1; i >= 0; i--)
		{
			var tdc = TickableDestroyableEntities[i];
			tdc.TryDestroy(deltaTime);
		}
	}

	private void StageCompleteStart()
	{
		// Resets both runner positions to zero and switches to a zoom camera for the stage-clear
		// sequence.
		GameSession.OnScreenFlash.Fire();

		GameSession.InputController.Runner.Position = 0f;

		GameSession.ActiveVehicle.Runner.Position = 0f;

		CameraController = new ZoomCameraController(GameSession, Camera.main, 1.35f, 0.4f);

		// Set to 1 first because From() runs the tween from 0.1 back up to the current value, 1,
		// over 0.35 s.
		Time.timeScale = 1f;
		DOTween.To(() => Time.timeScale, (a) => Time.timeScale = a, 0.1f, 0.35f).From().SetEase(Ease.InExpo);
		// After a 0.8 s delay, eases the speed multiplier down to 0 over 0.95 s.
		DOTween.To(() => GameSession.SpeedDifficultyMultiplier, (a) => GameSession.SpeedDifficultyMultiplier = a, 0f, 0.95f).SetEase(Ease.InOutQuad).SetDelay(0.8f);
	}

	private void StageCompleteUpdate()
	{
		var dt = Time.deltaTime;

		float dt2 = Time.deltaTime;

		if (GameSession.WorldBuilderStrategy != null)
		{
			GameSession.WorldBuilderStrategy.Tick(dt2);
		}

		if (GameSession.ActiveVehicle != null)
		{
			GameSession.ActiveVehicle.Controller.Tick(dt2);
		}

		// Unlike the Starting state, stage completion also ticks the session systems and entity
		// controllers.
		TickAllEntities(dt2);

		ViewManager.Tick(dt);
		CameraController.LateTick(dt);
	}

	/// <summary>
	/// Only views and camera are updated, so the game logic stays frozen behind the end-of-race UI.
	/// </summary>
	private void RaceEndUpdate()
	{
		var dt = Time.deltaTime;
		ViewManager.Tick(dt);
		CameraController.LateTick(dt);
	}

	private void SetCurrentEventVehicleSharedMaterial()
	{
		// Looks up the event by the profile's active event id and returns without changes if it is
		// not found.
		var activeEvent = GameConfigHandler.Instance.Data.GetEventDatabaseById(App.Instance.Profile.Events.ActiveEvent.ActiveEvent);
		if (activeEvent == null)
		{
			return;
		}
		var spriteRenderer = ResourceCache.Load<SpriteRenderer>(activeEvent.EventVehiclePrefab);
		if (!String.IsNullOrEmpty(activeEvent.CarTexture))
		{
			// Changes the shared material of the cached prefab's renderer, so every renderer using
			// that material picks up the event texture and the three colours.
			TextureUtils.UpdateCustomMaterial(spriteRenderer.sharedMaterial, ResourceCache.Load<Texture>(activeEvent.CarTexture), StringUtils.GetColorFromHexString(activeEvent.Colour1), StringUtils.GetColorFromHexString(activeEvent.Colour2), StringUtils.GetColorFromHexString(activeEvent.Colour3));
		}
	}

	private void CheckFastForwardMode(ref bool fastForwardMode, ref bool invulnerableMode, BuffTemplate invulnerableTemplate)
	{
		var toggleInvuln = App.CheatKeyDown(KeyCode.I);
		if (toggleInvuln)
		{
			invulnerableMode = !invulnerableMode;
			if (invulnerableMode)
			{
				GameSession.PlayerVehicle.Buffs.AddBuff(invulnerableTemplate);
			}
			else
			{
				GameSession.PlayerVehicle.Buffs.RemoveBuff(invulnerableTemplate);
			}
		}

		var modeRequested = App.CheatKeyHeld(KeyCode.Tab);
		// Holding Tab runs at four times speed with invulnerability. The buff is added on the
		// frame the key is first held and removed on the frame it is released, because
		// fastForwardMode stores the previous frame's state.
		if (modeRequested && !fastForwardMode)
		{
			Time.timeScale = 4f;
			GameSession.PlayerVehicle.Buffs.AddBuff(invulnerableTemplate);
		}
		else if (!modeRequested)
		{
			if (fastForwardMode)
			{
				Time.timeScale = 1f;
				GameSession.PlayerVehicle.Buffs.RemoveBuff(invulnerableTemplate);
			}
		}
		fastForwardMode = modeRequested;

	}

	private static BuffTemplate MakeInvulnerableBuff()
	{
		return new BuffTemplate
		{
			invulnerable = true,
			lifeTimeType = BuffLifetimeType.Permanent
		};
	}

	private static void CalculateEstimatedScores()
	{
	}

	/// <summary>
	/// Each resource type is mapped to its earned-amount stat; other types add nothing.
	/// </summary>
	private void OnResourceAdded(ResourceAddedEvent ev)
	{
		IPlayerStats stats = App.Instance.Profile.Stats;

		switch (ev.type)
		{
			case ResourceType.PremiumCurrency:
				stats.Add(StatType.PremiumCurrencyEarned, ev.delta, null);
				break;
			case ResourceType.SoftCurrency1:
				stats.Add(StatType.SoftCurrency1Earned, ev.delta, null);
				break;
			case ResourceType.SoftCurrency2:
				stats.Add(StatType.SoftCurrency2Earned, ev.delta, null);
				break;
			case ResourceType.Xp:
				stats.Add(StatType.XPEarned, ev.delta, null);
				break;
			case ResourceType.PickupCurrency1:
				stats.Add(StatType.PickupCurrency1Amount, ev.delta, null);
				break;
		}
	}

	private void OnPlayerSpawned(VehicleModel player)
	{
		// The check stops a second spawn event for the same vehicle from adding a duplicate death
		// listener.
		if (!player.Health.OnDeath.HasTrigger(OnPlayerDeath))
		{
			player.Health.OnDeath.AddListener(OnPlayerDeath);
		}
	}

	private void OnPlayerDeath(DamageSource damageSource)
	{
		Logger.LogCh("Spawn", "OnPlayerDeath", damageSource.ToString());
		// Only logs and records analytics; RunGame handles the death and any continue offer
		// itself.
		PangolinAnalytics.TrackRaceDeath(GameSession, damageSource);
	}

	// This is called when an end game state is set. Keeping the stat updates in one place
	private void PushEndGameStats()
	{
		// The stat keys for games played and score come from the session.
		GameSession.Player.Stats.Add(GameSession.GamesPlayedStat, 1, null);
		GameSession.Player.UpdateScoreStats(GameSession.TotalScore, GameSession.ScoreStat);

		// always set the negative of the current distance travelled, to simplify Continue logic.
		GameSession.Player.Stats.Add(StatType.DistanceToBoss, (long)-GameSession.DistanceTravelled, null);
		GameSession.Player.Stats.Add(StatType.DistanceToTransformation, (long)-GameSession.DistanceTravelled, null);

		// maximums
		var travelled = GameSession.Player.Stats.Get(StatType.DistanceTravelled, StatScopeType.Session);
		// Replaces the stored maximum only when this session's value is larger: session 1200
		// against a stored 1000 gives 1200.
		GameSession.Player.Stats.Set(StatType.MaxDistanceTravelled,
			travelled,
			current => travelled > current,
			false);

		var kills = GameSession.Player.Stats.Get(StatType.VehiclesDestroyed, StatScopeType.Session);
		// Same rule applies to vehicles destroyed this session against the stored maximum.
		GameSession.Player.Stats.Set(StatType.MaxVehiclesDestroyed,
			kills,
			current => kills > current,
			false);
	}

	private void OnRoadChunkCreated(RoadChunkModel roadChunk)
	{
	}

	private void OnRoadChunkDestroyed(RoadChunkModel roadChunk)
	{
	}

	private void OnRoadOverlayCreated(RoadChunkModel roadChunk)
	{
	}

	private void OnRoadOverlayDestroyed(RoadChunkModel roadChunk)
	{
	}

	private void OnVehicleCreated(VehicleModel vehicle)
	{
		// Each controller joins both lists. The destroyed handler removes it from both, and
		// List.Remove drops only the first matching entry.
		TickableEntities.Add(vehicle.Controller);
		TickableDestroyableEntities.Add(vehicle.Controller);
	}

	private void OnVehicleDestroyed(VehicleModel vehicle)
	{
		TickableEntities.Remove(vehicle.Controller);
		TickableDestroyableEntities.Remove(vehicle.Controller);
	}

	private void OnDroneCreated(DroneModel drone)
	{
		TickableEntities.Add(drone.Controller);
		TickableDestroyableEntities.Add(drone.Controller);
	}

	private void OnDroneDestroyed(DroneModel drone)
	{
		TickableEntities.Remove(drone.Controller);
		TickableDestroyableEntities.Remove(drone.Controller);
	}

	private void OnProjectileCreated(ProjectileModel bullet)
	{
		TickableEntities.Add(bullet.Controller);
		TickableDestroyableEntities.Add(bullet.Controller);
	}

	private void OnProjectileDestroyed(ProjectileModel bullet)
	{
		TickableEntities.Remove(bullet.Controller);
		TickableDestroyableEntities.Remove(bullet.Controller);
	}

	private void OnPickupCreated(PickupModel pickup)
	{
		TickableEntities.Add(pickup.Controller);
		TickableDestroyableEntities.Add(pickup.Controller);
	}

	private void OnPickupDestroyed(PickupModel pickup)
	{
		TickableEntities.Remove(pickup.Controller);
		TickableDestroyableEntities.Remove(pickup.Controller);
	}

	private void OnObstacleCreated(ObstacleModel obstacle)
	{
		TickableEntities.Add(obstacle.Controller);
		TickableDestroyableEntities.Add(obstacle.Controller);
	}

	private void OnObstacleDestroyed(ObstacleModel obstacle)
	{
		TickableEntities.Remove(obstacle.Controller);
		TickableDestroyableEntities.Remove(obstacle.Controller);
	}

	protected void OnDrawGizmos()
	{
		// Editor-only guide lines spanning x from -20 to 20, drawn at z 0 and z 1600.
		Gizmos.color = Color.yellow;

		var from = new Vector3(-20.0f, 0, 0);
		var to = new Vector3(20.0f, 0, 0);

		Gizmos.DrawLine(from, to);

		from.z = 1600;
		to.z = 1600;

		Gizmos.DrawLine(from, to);
	}


}
