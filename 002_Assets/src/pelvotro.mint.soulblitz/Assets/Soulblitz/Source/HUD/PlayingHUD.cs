/*
 * Shows the in-race HUD, which is required only in the Playing state. Init subscribes to session,
 * rival and zone events, and OnDestroy removes those same listeners. OnActivated seeds the player
 * and target panels, health bar and flagship preview by calling the same handlers directly. Spawn
 * events rebind the health bar's getters, switching between shield or health and the
 * transformation's time or health. Update polls currency, multiplier, event-mission progress and
 * scores each frame, and rewrites the cash, multiplier and pickup labels only when a cached
 * previous value differs.
 */
using System;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.utils;
using DG.Tweening;
using JetBrains.Annotations;
using pangolin.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

/// <summary>
/// Defines the HUD elements and interactions during Gameplay Scenes.
/// </summary>
public class PlayingHUD : BaseHUD
{
    #region Unity

    public LeaderboardPlayer Player;
    public LeaderboardPlayer Rival;
    public LeaderboardPlayer Boss;
    public GameObject HighScoreAchievedRoot;
    public ValueBar HealthBar;
    public Text TransformTimer;
    public Text HighScoreAchievedLabel;
    public Text CashLabel;
    public Text MultiplierLabel;
    public Text PickupCurrencyLabel;
    public Text PointsLabel;
    public Image EnemyImage;
    public PooledUIAnimSequence DodgeAlert;
    public CanvasGroup PauseOverlayGroup;

    #endregion

    /// <summary>
    /// Chosen by IsTargetBoss, which OnRivalChanged sets, so Boss and Rival share one code path for
    /// score updates.
    /// </summary>
    public LeaderboardPlayer ActiveTarget
    {
        get { return IsTargetBoss ? Boss : Rival; }
    }

    /// <summary>
    /// The MinValue starting points make the first Update write the cash and event labels whatever
    /// the real values are.
    /// </summary>
    private int PrevSoftCurrency1 = Int32.MinValue;
    private long PrevEventStat = long.MinValue;
    private float PrevScoreModifier;

	public Color PickupCurrencyTrackerColor = Color.green;

	public bool IsTargetBoss { get; private set; }

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Playing;
    }

    /// <summary>
    /// Every listener added here must be removed in OnDestroy. The event mission is cached for
    /// Update, and its HUD item is shown only when such a mission exists and is not yet complete.
    /// </summary>
    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.RivalTracking.PlayerChanged.AddListener(OnPlayerChanged);
        GameSession.RivalTracking.RivalChanged.AddListener(OnRivalChanged);

        GameSession.OnPlayerSpawned.AddListener(onPlayerSpawned);
        GameSession.OnTransformationSpawned.AddListener(onTransformationSpawned);
        GameSession.OnPlayerDodged.AddListener(onPlayerDodged);
        GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(onZoneChanged);
	    activeEventMission = GameSession.Player.Missions.GetActiveEventMission();
	    EventItem.SetActive(activeEventMission != null && !activeEventMission.Entry.Complete);
    }

    protected override void OnDestroy()
    {
        GameSession.RivalTracking.PlayerChanged.RemoveListener(OnPlayerChanged);
        GameSession.RivalTracking.RivalChanged.RemoveListener(OnRivalChanged);

        GameSession.OnPlayerSpawned.RemoveListener(onPlayerSpawned);
        GameSession.OnTransformationSpawned.RemoveListener(onTransformationSpawned);
        GameSession.OnPlayerDodged.RemoveListener(onPlayerDodged);
        GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(onZoneChanged);
    }

    /// <summary>
    /// Shows a pooled alert only for dodges whose stat a mission tracks. If the pool is missing or
    /// empty, nothing appears. The alert is parented without keeping world position, then placed at
    /// the dodge's screen anchor as seen by the main camera.
    /// </summary>
    private void onPlayerDodged(GameSessionModel.DodgeTracker tracker)
    {
        if (!GameSession.Player.Missions.IsStatTracked(tracker.DodgedStat))
        {
            return;
        }

        if (Pool != null)
        {
            PooledGameObject instance = Pool.TryGet(DodgeAlert.gameObject);
            if (instance != null)
            {
                RectTransform element = instance.transform as RectTransform;
                if (element != null)
                {
                    element.SetParent(this.transform, false);
                    element.localScale = Vector3.one;
                    element.anchoredPosition = this.RootUI.WorldToScreenAnchor(tracker.Position, Camera.main);
                }
            }
        }
    }

    /// <summary>
    /// Reacts only to Difficulty notifications. The preview level is floor(active vehicle level +
    /// NextZoneTraveller); for example, 3 + 1.5 gives 4. It shows the fauna enemy at that level
    /// marked tierFlagship, with its points scaled by the player's score modifier. If no enemy
    /// matches, the old preview stays.
    /// </summary>
    private void onZoneChanged(ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify)
    {
        if (zone != null && notify == WorldBuilderStrategy.ZoneNotifyTypes.Difficulty)
        {
            int zoneTravellerInt = Mathf.FloorToInt(GameSession.ActiveVehicle.Template.level + GameSession.NextZoneTraveller);
            VehicleTemplate flagship = ArrayUtils.Find(GameSession.ActiveZoneFauna.Enemies, s => s.level == zoneTravellerInt && s.tierFlagship);
            if (flagship != null)
            {
                PointsLabel.text = ScoreTracker.GetCommaShortenedScore((long)((double)flagship.pointsValue * GameSession.PlayerVehicle.Buffs.ScoreModifier), false);
                EnemyImage.sprite = ResourceCache.Load<SpriteRenderer>(flagship.prefab).sprite;
            }
        }
    }

    private void OnRivalChanged(RivalTracker tracker, bool newHighscore)
    {
        // The target counts as a boss only when the rival's Clide is exactly "BOSS".
        IsTargetBoss = tracker.CurrentRival.Clide == "BOSS";

        Boss.Popper.gameObject.SetActive(IsTargetBoss);
        Rival.Popper.gameObject.SetActive(!IsTargetBoss);

        ActiveTarget.Set(tracker.CurrentRival, tracker.RivalScore);
        // The high-score root is toggled only when its state actually changes.
        if (HighScoreAchievedRoot.gameObject.activeSelf != newHighscore)
        {
            HighScoreAchievedRoot.gameObject.SetActive(newHighscore);
        }
    }

    private void OnPlayerChanged(RivalTracker tracker)
    {
        Player.Set(tracker.PlayerLeagueEntry, tracker.PlayerScore);
    }

    /// <summary>
    /// The player score starts at 0. IsTargetBoss keeps whatever the last OnRivalChanged set, or
    /// false if none has fired.
    /// </summary>
    public override void OnActivated()
    {
        RivalTracker tracking = GameSession.RivalTracking;
        Player.Set(tracking.PlayerLeagueEntry, 0L);
        ActiveTarget.Set(tracking.CurrentRival, tracking.RivalScore);

        HighScoreAchievedRoot.gameObject.SetActive(false);

        Boss.Popper.gameObject.SetActive(IsTargetBoss);
        Rival.Popper.gameObject.SetActive(!IsTargetBoss);

        onPlayerSpawned(GameSession.PlayerVehicle);
        onZoneChanged(GameSession.ActiveZoneTemplate, WorldBuilderStrategy.ZoneNotifyTypes.Difficulty);
    }

    private void onTransformationSpawned(VehicleModel transformation)
    {
        // Permanent transformations show health. Others show remaining time as a fraction, for
        // example 3 s left of a 10 s duration gives 0.3. The bar is hidden and the text timer
        // shown instead.
        HealthBar.SetValueGetter(() => transformation.Template.permanent
            ? transformation.Health.HealthPercentage
            : transformation.Duration / transformation.Template.duration);

	    HealthBar.SetGradientSetter(() => 0);

        HealthBar.gameObject.SetActive(false);
        TransformTimer.gameObject.SetActive(true);
    }

    private void onPlayerSpawned(VehicleModel vehicle)
    {
	    // Shield is shown while above zero, with gradient 1; otherwise health is shown with
	    // gradient 0.
	    HealthBar.SetValueGetter(() => vehicle.Health.ShieldPercentage > 0f ? vehicle.Health.ShieldPercentage : vehicle.Health.HealthPercentage);
	    HealthBar.SetGradientSetter(() => vehicle.Health.ShieldPercentage > 0f ? 1 : 0);

        HealthBar.gameObject.SetActive(true);
        TransformTimer.gameObject.SetActive(false);
    }

    // Track Mission
    private PlayerMissions.MissionEntry activeEventMission;

    protected override void Update()
    {
        base.Update();

        if (GameSession.TransformationVehicle != null)
        {
            // Two decimals, so 4.271 seconds reads "4.27s".
            TransformTimer.text = String.Format("{0:0.00}s", GameSession.TransformationVehicle.Duration);
        }

        int currency1 = GameSession.SessionResources.Get(ResourceType.SoftCurrency1);
        if (currency1 != this.PrevSoftCurrency1)
        {
            this.CashLabel.text = $"{currency1}";
            this.PrevSoftCurrency1 = currency1;
        }

        // -------------------------------------------------

        float zoneModifier = GameSession.PlayerVehicle.Buffs.ScoreModifier;
        if (zoneModifier != PrevScoreModifier)
        {
            this.MultiplierLabel.text = $"{zoneModifier:0.0}";
            PrevScoreModifier = zoneModifier;
        }

        // -------------------------------------------------

        if (this.PickupCurrencyLabel.IsActive() && activeEventMission != null)
        {
        	long eventStat = GameSession.Player.Stats.Get(activeEventMission.Template.Stat, StatScopeType.Race);
            if (eventStat != PrevEventStat)
            {
                PickupCurrencyLabel.text = string.Format(Lang.Tran("mission-progress-of-total", "<color=#{0}>{1}</color>/{2}"),
                    StringUtils.GetHexFromColor(PickupCurrencyTrackerColor),
                    activeEventMission.Template.GetAmountAsText(activeEventMission.Entry.Current - activeEventMission.Entry.Start),
                    activeEventMission.Template.GetAmountAsText());
		        
                PrevEventStat = eventStat;
            }
        }

        // -------------------------------------------------

        RivalTracker tracking = GameSession.RivalTracking;
        // Only the score is refreshed per frame; the name and picture are left alone.
        Player.Set(tracking.PlayerLeagueEntry, tracking.PlayerScore, updateName: false, updatePicture: false);

        // Display Score vs Rival, Score vs #1 if no rival is found.
        if (tracking.RivalsAvailable || tracking.CurrentRival != tracking.PlayerLeagueEntry)
        {
            ActiveTarget.Set(tracking.CurrentRival, tracking.RivalScore - tracking.PlayerScore, updateName: false, updatePicture: false);
        }
        else
        {
            ActiveTarget.Set(tracking.CurrentRival, tracking.RivalScore, updateName: false, updatePicture: false);
        }

        // -------------------------------------------------

        PlayerInputController inputController = GameSession.InputController as PlayerInputController;
        // Mission progress is refreshed every frame while the user has paused.
        if (inputController != null && inputController.UserPause && MissionDisplaySymbol != null)
        {
            MissionDisplaySymbol.MissionObject.RefreshProgress();
        }
        // The overlay is fully opaque at timeScale 0 and invisible at 1; at 0.5 it is half
        // visible.
        PauseOverlayGroup.alpha = 1 - Time.timeScale;
    }

    /// <summary>
    /// Optional; when null, the paused mission refresh is skipped.
    /// </summary>
    public MissionDisplaySymbol MissionDisplaySymbol;

    // Events HUD
    public GameObject EventItem;
}
