/*
 * Reports whether named features are on for the current player. Each property passes a fixed flag
 * id to CheckFlag, which looks that flag up in the loaded game config. It then checks the flag's
 * enabled field and, when the flag has a requirement, tests that requirement against the app's
 * current profile. A missing config handler, an unknown id, or a requirement with no profile all
 * give false, so every property reads as off until config and profile are present.
 */
using Logic.Requirements;
using valvivex;
using pelvotro.pangolin.config;

/// <summary>
/// Manage and check feature/AB test flags
/// This implements #334 Rolling Out New Features
/// </summary>
public static class FeatureFlags
{
    /// <summary>
    /// Each id must match a FeatureFlag id in the game config; an id with no match makes its
    /// property read false rather than throw.
    /// </summary>
    private const string TransformationsFlag     = "feature-transformations";
    private const string BossesFlag              = "feature-bosses";
    private const string RivalsFlag              = "feature-rivals";
    private const string VideoAdsFlag            = "feature-videoads";
    private const string RandomLoadingScreensFlag = "feature-randomloadingscreens";
    private const string RecoveryCodeFlag        = "feature-recoverycodes";
    private const string LiveEventsFlag          = "feature-live-events";
    private const string FuelSoftCapFlag         = "feature-fuelsoftcap";
    private const string TopLeaderboardFlag      = "feature-topleaderboard";
	private const string MonotonicClockFlag      = "feature-monotonic-clock";
    private const string CrewsFlag               = "feature-crews";
    private const string ExternalPromotedIAPFlag = "feature-externalPromotedIAP";
    private const string UnityAdsInsteadOfFyberFlag = "feature-unityads-instead-of-fyber";

	public static bool Transformations
	{
        // since v1.13.1
        get { return CheckFlag(TransformationsFlag); }
	}

	public static bool Bosses
	{
        // since v1.13.1
        get { return CheckFlag(BossesFlag); }
	}

	public static bool Rivals
	{
        // since v1.13.1
        get { return CheckFlag(RivalsFlag); }
	}

    public static bool VideoAds
    {
        get
        {
            return CheckFlag(VideoAdsFlag);
        }
    }

    public static bool UnityAdsInsteadOfFyber
    {
        get { return CheckFlag(UnityAdsInsteadOfFyberFlag); }
    }

    public static bool RandomLoadingScreens
    {
        // since v1.16.4
        get { return CheckFlag(RandomLoadingScreensFlag); }
    }

	public static bool AnimatedLeaderboard
	{
		// since v1.21.2
		get { return CheckFlag("feature-animated-leaderboard"); }
	}

    public static bool RecoveryCodes
    {
        // added by v1.32.0
        get { return CheckFlag(RecoveryCodeFlag); }
    }
    
    public static bool LiveEvents
    {
        get { return CheckFlag(LiveEventsFlag); }
    }

    public static bool FuelSoftCap
    {
        get { return CheckFlag(FuelSoftCapFlag); }
    }

    public static bool TopLeaderboard
    {
        get { return CheckFlag(TopLeaderboardFlag); }
    }

	public static bool MonotonicClock
	{
		get { return CheckFlag(MonotonicClockFlag); }
	}
     
    public static bool RateGameInstant
    {
        get { return CheckFlag("feature-rategameinstant"); }
    }

    public static bool Crews
    {
        get { return CheckFlag(CrewsFlag); }
    }

    public static bool ExternalPromotedIAP
    {
        get { return CheckFlag(ExternalPromotedIAPFlag); }
    }

    public static bool RaceBoosts
    {
        get { return CheckFlag("feature-raceboosts"); }
    }

    public static bool OnlineRequired
    {
        get { return CheckFlag("feature-online"); }
    }

    /// <summary>
    /// Check if feature is enabled on server
    /// </summary>
    public static bool CheckFlag(string flagId)
    {
        // Checks InstanceNoCreate first so that a flag read before the config handler exists
        // returns false; only past this check is the lookup done through Instance.
        if (GameConfigHandler.InstanceNoCreate == null)
        {
            return false; // should never be in this case
        }

        var flag = GameConfigHandler.Instance.Data.GetFeatureFlagDatabaseById(flagId);
        return CheckFlag(flag);
    }
    

    public static bool CheckFlag(FeatureFlag flag)
    {
        // Uses the profile from App.Instance when the app exists, else null, which makes any flag
        // with a requirement read false.
        return CheckFlag(flag, App.Instance != null ? App.Instance.Profile : null);
    }

    private static bool CheckFlag(FeatureFlag flag, PlayerProfile profile)
    {
        if (flag == null)
        {
            return false;
        }
        
        // A disabled flag returns false without testing its requirement; an enabled flag with no
        // requirement returns true for every player.
        var enabled = flag.enabled;
        if (enabled && flag.requirement != null)
        {
            // For example, enabled=true with a requirement set and a null profile gives false;
            // with a profile, the result is whatever Requirements.IsValid returns.
            enabled = profile != null && Requirements.IsValid(flag.requirement, profile, null);
        }
        return enabled;
    }
}
