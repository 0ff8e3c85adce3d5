/*
 * Init sets the distance baseline and subscribes to vehicle destruction; Tick then adds distance
 * score each frame. Kill score grows through the destruction listener. Bonus and total are worked
 * out on each read from the player's current league entry.
 */
using pelvotro.pangolin.config;

/// <summary>
/// The score of one race: distance driven (by the config's distance score rate and the vehicle's multiplier),
/// rivals destroyed (their points) -- both by the active vehicle's score modifier -- and, in league races, the
/// bonus the player's league room place multiplies them by.
/// </summary>
public partial class ScoreTracker : ITickable
{
    private GameSessionModel gameSession;
    /// <summary>
    /// Only distance driven after Init counts toward the score.
    /// </summary>
    private double lastDistance;
    private double distanceScore;

    public long DistanceScore { get { return (long)distanceScore; } }
    public long KillScore { get; private set; }

    public long BonusScore
    {
        get
        {
            float multiplier = GetLeagueMultiplier();
            // For example, a multiplier of 1.25 with 800 distance and 200 kill points gives a
            // bonus of 250; a multiplier of 1 or less gives 0.
            return multiplier > 1f ? (long)((DistanceScore + KillScore) * (multiplier - 1f)) : 0L;
        }
    }

    public long TotalScore
    {
        get { return DistanceScore + KillScore + BonusScore; }
    }

    public void Init(GameSessionModel session)
    {
        gameSession = session;
        lastDistance = session.DistanceTravelled;
        distanceScore = 0;
        KillScore = 0;
        session.OnVehicleDestroyed.AddListener(HandleVehicleDestroyed);
    }

    public void Tick(float deltaTime)
    {
        double distance = gameSession.DistanceTravelled;
        VehicleModel vehicle = gameSession.ActiveVehicle;
        // Only forward progress scores; if the distance drops, the baseline moves without taking
        // any score away.
        if (distance > lastDistance && vehicle != null)
        {
            distanceScore += (distance - lastDistance) * GameConfigHandler.Instance.GlobalConfig.DistanceScoreMod
                             * vehicle.Template.distanceScoreMultiplier * vehicle.Buffs.ScoreModifier;
        }
        lastDistance = distance;
    }

    private void HandleVehicleDestroyed(VehicleModel vehicle)
    {
        VehicleModel active = gameSession.ActiveVehicle;
        // Ignores the player's vehicles and vehicles still alive.
        if (vehicle == null || vehicle == gameSession.PlayerVehicle || vehicle == active || vehicle.Health.IsAlive)
        {
            return;
        }

        // Uses the active vehicle's modifier at the moment of the kill, or 1 when there is none.
        float modifier = active != null ? active.Buffs.ScoreModifier : 1f;
        KillScore += (long)(vehicle.Template.pointsValue * modifier);
    }

    private float GetLeagueMultiplier()
    {
        // Uses 1 when there is no session or player, when the settings turn league rooms off, or
        // when the player has no room.
        if (gameSession == null || gameSession.Player == null || (gameSession.Settings != null && !gameSession.Settings.UseLeagueRoom)
            || GameConfigHandler.Instance.GetLeagueRoom(gameSession.Player) == null)
        {
            return 1f;
        }

        LeagueRoomEntryTemplate entry = GameConfigHandler.Instance.GetLeagueRoomEntry(gameSession.Player);
        return entry != null ? entry.multiplier : 1f;
    }
}
