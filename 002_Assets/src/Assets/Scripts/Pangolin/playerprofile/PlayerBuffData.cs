/*
 * Represents one active player buff built from a PlayerBuffTemplate, either timed (start time plus
 * duration) or limited to a number of races. Setup initialises it from a template at the current
 * server time, and Add stacks a further grant of the same kind onto it. RegisterRaceStart counts
 * down the remaining races. PopulateToTO and PopulateFromTO convert it to and from ActiveBuffTO
 * for storage.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pangolin.Utility;

public class PlayerBuff
{    
    public enum PlayerBuffType
    {
        Timed = 0,
        RaceLimited = 1
    }

    public PlayerBuff() { }

    public DateTime StartTime { get; private set; }
    public TimeSpan Duration { get; private set; }
    public int RacesRemaining { get; private set; }
    public PlayerBuffType BuffType { get; private set; }
    public DateTime EndTime { get { return StartTime.Add(Duration); } }
    /// <summary>
    /// A nonzero PermanentCashBonusPercent marks the buff as open-ended, so IsValidAtTime then only
    /// checks that the start time has passed.
    /// </summary>
    public bool HasEndTime { get { return BuffTemplate.PermanentCashBonusPercent == 0; } }
    public PlayerBuffTemplate BuffTemplate { get; private set; }

    public bool IsValidAtTime(DateTime time)
    {
        if (BuffType == PlayerBuffType.RaceLimited)
            return RacesRemaining > 0;
        
        return time >= StartTime && (!HasEndTime || time < EndTime);
    }

    internal void Setup(PlayerBuffTemplate buffTemplate, int? durationSecondsOverride = null)
    {
        BuffTemplate = buffTemplate;
        StartTime = ServerTime.Instance.GetCurrentTime();
        Duration = new TimeSpan(0, 0, durationSecondsOverride ?? buffTemplate.DurationSeconds);
        RacesRemaining = buffTemplate.RaceAmountLimit;
        BuffType = buffTemplate.IsRaceAmountLimitedBuff() ? PlayerBuffType.RaceLimited : PlayerBuffType.Timed;
    }

    internal void Add(PlayerBuffTemplate buffTemplate, int? durationSecondsOverride = null)
    {
        switch (BuffType)
        {
            case PlayerBuffType.RaceLimited:
                RacesRemaining += buffTemplate.RaceAmountLimit;
                break;
            case PlayerBuffType.Timed:
                // Extends rather than restarts the buff: a 300-second buff topped up by a
                // 120-second grant lasts 420 seconds from the original StartTime.
                TimeSpan duration = new TimeSpan(0, 0, durationSecondsOverride ?? buffTemplate.DurationSeconds);
                Duration = Duration.Add(duration);
                break;
        }
    }

    internal void RegisterRaceStart()
    {
        // Stops at zero, so repeated race starts never drive the count negative.
        if (RacesRemaining > 0)
        {
            RacesRemaining--;
        }
    }

    /// Serialization/de-serialization
    internal void PopulateFromTO(ActiveBuffTO buffTo)
    {
        StartTime = DateUtils.UnixMsToDateTime(buffTo.StartTsMs);
        BuffTemplate = GameConfigHandler.Instance.Data.GetPlayerBuffTemplateById(buffTo.PlayerBuffId);
        // A stored duration of zero ticks falls back to the template's duration in seconds.
        Duration = buffTo.DurationTicks != 0 ? new TimeSpan(buffTo.DurationTicks) : new TimeSpan(0, 0, BuffTemplate.DurationSeconds);
        RacesRemaining = (int) buffTo.RemainingRacesCount;
        // The buff type is not stored; it is inferred from whether any races remain.
        BuffType = buffTo.RemainingRacesCount > 0 ? PlayerBuffType.RaceLimited : PlayerBuffType.Timed;
    }

    internal void PopulateToTO(ActiveBuffTO buffTo)
    {
        buffTo.StartTsMs = DateUtils.DateTimeToUnixMs(StartTime);
        buffTo.PlayerBuffId = BuffTemplate != null ? BuffTemplate.Id : null;
        buffTo.DurationTicks = Duration.Ticks;
        buffTo.RemainingRacesCount = RacesRemaining;
    }

    public bool IsEndOfRaceBuff()
    {
        return BuffTemplate.IsEndOfRaceBuff();
    }
}
