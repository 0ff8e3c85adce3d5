/*
 * Keeps the profile's video-ad offers: one VideoEntryTO per VideoEventType plus a global cooldown
 * end, copied in and out of the UserProfileTO by the Populate methods. TriggerVideoEvent first
 * ends run-out offers, then re-announces an entry that is still active, or else makes a weighted
 * pick among the templates that pass every check and sets its counters, cooldowns and active
 * event. WatchInterstitial clears the interstitial offer before playing the ad, and HandleAdResult
 * sets the state back to Idle when a result arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;

/// <summary>
/// The player's video-ad events: at a moment of the game (VideoEventType) one eligible VideoEventTemplate may be
/// offered (its stat conditions met, under its daily count, out of its own and the global cooldown, an ad
/// available). An offered event stays active for its duration; AdEventEvent tells the screens to show it.
/// </summary>
public class PlayerAds : IProfileComponent
{
	public enum TriggerVideoEventResult
	{
		Triggered,
		NotTriggered,
		Error,
	}

	public enum VideoStates
	{
		Idle,
		Playing,
	}

	private readonly PlayerProfile profile;
	private readonly List<VideoEntryTO> entries = new List<VideoEntryTO>();
	/// <summary>
	/// Unix seconds before which no new event may be offered, whatever its type.
	/// </summary>
	private long globalCooldownEndSecs;

	public PlayerAds(PlayerProfile profile)
	{
		this.profile = profile;
	}

	public VideoStates VideoState { get; private set; }

	public void Dispose()
	{
		var ads = App.Instance != null ? App.Instance.Ads : null;
		if (ads != null)
			ads.OnAdResult.RemoveListener(HandleAdResult);
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		entries.Clear();
		entries.AddRange(userProfile.VideoEvents);
		globalCooldownEndSecs = userProfile.VideoAdsCooldown;
	}

	public void PopulateToTO(UserProfileTO userProfile)
	{
		userProfile.VideoEvents = entries.ToArray();
		userProfile.VideoAdsCooldown = (int)globalCooldownEndSecs;
	}

	private static long NowSecs
	{
		// Server clock, with milliseconds cut to whole seconds by integer division.
		get { return ServerTime.Instance.GetCurrentTimeLongMs() / 1000; }
	}

	/// <summary>The event on offer now, if any.</summary>
	public VideoEntryTO ActiveVideoEntry
	{
		// If several types are active at once, the earliest entry in the list wins.
		get { return entries.FirstOrDefault(e => !string.IsNullOrEmpty(e.ActiveEvent)); }
	}

	private VideoEntryTO GetEntry(VideoEventType type)
	{
		// A missing entry is created and kept, so a lookup alone grows the list that PopulateToTO
		// saves.
		var entry = entries.Find(e => e.Event == type);
		if (entry == null)
		{
			entry = new VideoEntryTO { Event = type };
			entries.Add(entry);
		}

		// Whole days since the Unix epoch: NowSecs 172800 gives day 2. A new day resets every
		// daily count but leaves the cooldowns alone.
		int today = (int)(NowSecs / (24 * 60 * 60));
		if (entry.UnixDayCount != today)
		{
			entry.UnixDayCount = today;
			foreach (var counter in entry.eventCounters)
				counter.dailyCount = 0;
		}
		return entry;
	}

	private static VideoEntryEventCountTO GetCounter(VideoEntryTO entry, VideoEventTemplate template)
	{
		var counter = Array.Find(entry.eventCounters, c => c.eventTemplate == template.id);
		if (counter == null)
		{
			counter = new VideoEntryEventCountTO { eventTemplate = template.id };
			// Concat builds a new array with the counter at its end, and the entry keeps that
			// array.
			entry.eventCounters = entry.eventCounters.Concat(new[] { counter }).ToArray();
		}
		return counter;
	}

	/// <summary>Ends the offered events whose time ran out.</summary>
	public void CheckAllEventDurations()
	{
		long now = NowSecs;
		foreach (var entry in entries)
		{
			// Only timed offers end here; an offer without a timer stays active.
			if (!string.IsNullOrEmpty(entry.ActiveEvent) && entry.HasTimer && now >= entry.UnixEventEndSecs)
			{
				entry.ActiveEvent = null;
				entry.HasTimer = false;
				profile.MarkDirty();
			}
		}
	}

	public TriggerVideoEventResult TriggerVideoEvent(VideoEventType type)
	{
		var ads = App.Instance != null ? App.Instance.Ads : null;
		if (ads == null)
			return TriggerVideoEventResult.Error;

		// Run first so that an offer whose time is up is not re-announced below.
		CheckAllEventDurations();
		var entry = GetEntry(type);
		var database = GameConfigHandler.Instance.Data;

		// An offer still active is fired again with no new counts or cooldowns; a template id not
		// found in the config gives Error.
		if (!string.IsNullOrEmpty(entry.ActiveEvent))
		{
			var active = database.GetVideoEventDatabaseById(entry.ActiveEvent);
			if (active == null)
				return TriggerVideoEventResult.Error;
			profile.EventBus.Fire(new AdEventEvent { VideoEntry = entry, VideoEvent = active });
			return TriggerVideoEventResult.Triggered;
		}

		long now = NowSecs;
		// Both the global cooldown and this type's cooldown must have passed; an equal time counts
		// as passed.
		if (now < globalCooldownEndSecs || now < entry.Cooldown)
			return TriggerVideoEventResult.NotTriggered;

		// A DailyCount of 0 or less means no daily cap. GetCounter in this filter stores a counter
		// for each template reaching the cooldown check, even one not picked.
		var candidates = database.VideoEventDatabase.Where(t =>
			t.Event == type
			&& profile.Stats.CheckConditions(t.Conditions)
			&& (t.DailyCount <= 0 || GetCounter(entry, t).dailyCount < t.DailyCount)
			&& now >= GetCounter(entry, t).cooldownExpiryUnixSecs
			&& ads.HasAdAvailable(t.IsInterstitial ? AdsType.Interstitial : AdsType.RewardedVideo)).ToArray();

		// A null pick gives NotTriggered.
		var template = ArrayRandom.SelectWeighted(candidates, t => t.Weighting);
		if (template == null)
			return TriggerVideoEventResult.NotTriggered;

		var counter = GetCounter(entry, template);
		counter.dailyCount++;
		// With now 1000, EventCooldown 300 and GlobalCooldown 60, the template and the entry are
		// blocked until 1300 and every type until 1060.
		counter.cooldownExpiryUnixSecs = now + template.EventCooldown;
		entry.Cooldown = (int)(now + template.EventCooldown);
		globalCooldownEndSecs = now + template.GlobalCooldown;

		entry.ActiveEvent = template.id;
		// A duration of 0 or less sets no timer, so CheckAllEventDurations never ends the offer.
		entry.HasTimer = template.EventDuration > 0;
		entry.UnixEventEndSecs = (int)(now + template.EventDuration);

		// Only rewarded-video offers count towards VideoPromptsSeen.
		if (!template.IsInterstitial)
			profile.Stats.Add(StatType.VideoPromptsSeen, 1);

		profile.MarkDirty();
		profile.EventBus.Fire(new AdEventEvent { VideoEntry = entry, VideoEvent = template });
		return TriggerVideoEventResult.Triggered;
	}

	/// <summary>
	/// Plays the offered interstitial. There is no sponsor animation to show before it.
	/// </summary>
	public bool WatchInterstitial(out UIAnimSequence sponsorAnim)
	{
		sponsorAnim = null;

		// The offer is cleared and the profile marked dirty before the ad is tried, so an ad that
		// fails to play still uses up the offer.
		var entry = GetEntry(VideoEventType.Interstitial);
		entry.ActiveEvent = null;
		entry.HasTimer = false;
		profile.MarkDirty();

		var ads = App.Instance != null ? App.Instance.Ads : null;
		if (ads == null || !ads.HasAdAvailable(AdsType.Interstitial) || !ads.PlayAd(AdsType.Interstitial))
			return false;

		VideoState = VideoStates.Playing;
		// Removing first keeps a single subscription across repeated calls, so one result is not
		// handled twice.
		ads.OnAdResult.RemoveListener(HandleAdResult);
		ads.OnAdResult.AddListener(HandleAdResult);
		return true;
	}

	private void HandleAdResult(AdsType type, AdsResult result)
	{
		// Any result of any type sets the state back to Idle; only a successful interstitial is
		// counted.
		VideoState = VideoStates.Idle;
		if (type == AdsType.Interstitial && result == AdsResult.Success)
		{
			profile.Stats.Add(StatType.InterstitialsWatched, 1);
			profile.MarkDirty();
		}
	}
}
