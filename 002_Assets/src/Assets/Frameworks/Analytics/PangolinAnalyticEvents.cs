/// <summary>
/// The game's event names and, per group, the parameters that PangolinAnalytics writes for the schemas of
/// PangolinObjectSchemaMapper.
/// </summary>
public static class PangolinAnalyticEvents
{
    /// <summary>
    /// Event names take the form subject.outcome in lower case, like the economy names in
    /// AnalyticsClient; the deep link pair separates a link being handled from it being redeemed.
    /// </summary>
    public const string EVENT_NAME_CONFIG_CHANGE = "config.change";
    public const string EVENT_NAME_APPLE_MUSIC_SYNC_SUCCESS = "applemusicsync.success";
    public const string EVENT_NAME_DEEPLINK_HANDLED_SUCCESS = "deeplinkhandled.success";
    public const string EVENT_NAME_DEEPLINK_REDEEM_SUCCESS = "deeplinkredeem.success";

    /// <summary>
    /// Prefix for client-section parameters: CommonAnalyticEvents.Client followed by its Separator,
    /// joined at compile time since both are constants.
    /// </summary>
    const string Client = CommonAnalyticEvents.Client + CommonAnalyticEvents.Separator;
    /// <summary>
    /// Prefix for attribute parameters, built the same way from CommonAnalyticEvents.Attributes;
    /// every group below except the client and alliance ones uses it.
    /// </summary>
    const string Attributes = CommonAnalyticEvents.Attributes + CommonAnalyticEvents.Separator;

    public static class PangolinClientParameters
    {
        /// <summary>
        /// Each read builds a new array, so a caller may change what it gets without touching later
        /// reads; the three names identify the player and the connection.
        /// </summary>
        public static string[] All { get { return new string[] { Client + "player_id", Client + "player_local_id", Client + "connection" }; } }
    }

    public static class AllianceParameters
    {
        /// <summary>
        /// Alliance fields go under the client prefix too, unlike the event-specific groups, so
        /// they share a section with the player's identity.
        /// </summary>
        public static string[] All { get { return new string[] { Client + "alliance_id", Client + "alliance_name", Client + "alliance_role", Client + "member_id" }; } }
    }

    public static class RaceParameters
    {
        /// <summary>
        /// The widest group: a race's identity and league, its scores and pickups, what it
        /// destroyed and how it ended, the boosts used and held, the currency balances, and the
        /// vehicle's and each weapon's level.
        /// </summary>
        public static string[] All {
            get {
                return new string[] {
                    Attributes + "race_id", Attributes + "player_level", Attributes + "race_league", Attributes + "race_league_multiplier",
                    Attributes + "race_position_start", Attributes + "race_time", Attributes + "race_total_score", Attributes + "race_distance_score",
                    Attributes + "race_kill_score", Attributes + "race_bonus_score", Attributes + "race_pickup_transformations",
                    Attributes + "race_pickup_speed_boost", Attributes + "race_pickup_score_multiplier", Attributes + "vehicles_destroyed",
                    Attributes + "rivals_destroyed", Attributes + "race_league_boss_defeated", Attributes + "race_last_obstacle",
                    Attributes + "race_last_obstacle_time", Attributes + "race_continues_used", Attributes + "race_premium_spent", Attributes + "race_death",
                    Attributes + "boost_megaboost", Attributes + "boost_startnitro", Attributes + "boost_xpdoubler",
                    Attributes + "balance_megaboost", Attributes + "balance_startnitro", Attributes + "balance_xpdoubler",
                    Attributes + "ig_cash_balance", Attributes + "ig_fuel_balance", Attributes + "ig_gem_balance", Attributes + "ig_xp_balance",
                    Attributes + "ig_vault_gem_balance", Attributes + "vehicle_visuals", Attributes + "vehicle_id",
                    Attributes + "main_weapon_1_level", Attributes + "main_weapon_2_level", Attributes + "side_weapon_1_level",
                    Attributes + "side_weapon_2_level", Attributes + "side_weapon_3_level", Attributes + "armor_level", Attributes + "nitro_level",
                    Attributes + "magnet_level", Attributes + "repair_level", Attributes + "score_multiplier_level", Attributes + "double_fire_level",
                    Attributes + "talon_level", Attributes + "vulcan_level", Attributes + "tempest_level"
                };
            }
        }
    }

    public static class InGamePurchaseParameters
    {
        /// <summary>
        /// The five ig balance names and race_id are the same strings RaceParameters lists, so both
        /// groups report balances and the race under shared names.
        /// </summary>
        public static string[] All {
            get {
                return new string[] {
                    Attributes + "ig_item", Attributes + "ig_item_group", Attributes + "ig_item_quantity",
                    Attributes + "ig_currency_type_spend", Attributes + "ig_currency_quantity_spend",
                    Attributes + "ig_cash_balance", Attributes + "ig_fuel_balance", Attributes + "ig_gem_balance", Attributes + "ig_xp_balance",
                    Attributes + "ig_vault_gem_balance", Attributes + "race_id"
                };
            }
        }
    }

    public static class RewardsParameters
    {
        /// <summary>
        /// A single attribute naming where a reward came from.
        /// </summary>
        public static string[] All { get { return new string[] { Attributes + "reward_source" }; } }
    }

    public static class InAppPurchaseParameters
    {
        /// <summary>
        /// The store purchase's identifiers and its price twice: in US cents and as paid in the
        /// local currency.
        /// </summary>
        public static string[] All {
            get {
                return new string[] {
                    Attributes + "iap_sku", Attributes + "iap_crate_id", Attributes + "iap_order_id", Attributes + "iap_usd_cents",
                    Attributes + "iap_local_paid", Attributes + "iap_local_currency", Attributes + "iap_purchase_token", Attributes + "iap_traffic_source"
                };
            }
        }
    }

    public static class AdParameters
    {
        /// <summary>
        /// The ad's format, its reward and the time remaining.
        /// </summary>
        public static string[] All { get { return new string[] { Attributes + "ad_format", Attributes + "ad_time_remaining", Attributes + "ad_reward" }; } }
    }

    public static class MissionsParameters
    {
        /// <summary>
        /// A mission's id, its live event's id, and how many missions are active.
        /// </summary>
        public static string[] All { get { return new string[] { Attributes + "mission_id", Attributes + "live_event_id", Attributes + "mission_active_num" }; } }
    }

    public static class TutorialParameters
    {
        /// <summary>
        /// Locates a tutorial step by its flow and its phase, the phase both as an id and as a
        /// name.
        /// </summary>
        public static string[] All { get { return new string[] { Attributes + "tutorial_flow", Attributes + "tutorial_phase_id", Attributes + "tutorial_phase_name" }; } }
    }

    public static class UserPropParameters
    {
        /// <summary>
        /// Two profile properties: the player's image and language.
        /// </summary>
        public static string[] All { get { return new string[] { Attributes + "player_profile_image", Attributes + "player_language" }; } }
    }

    public static class AppViewParameters
    {
        /// <summary>
        /// One attribute naming the app funnel page.
        /// </summary>
        public static string[] All { get { return new string[] { Attributes + "app_funnel_page" }; } }
    }

    public static class MusicParameters
    {
        public static string[] All {
            get {
                // The track's artist and name, the action that interrupted it, and how many
                // seconds ago it started.
                return new string[] { Attributes + "artist_name", Attributes + "track_name", Attributes + "interrupt_action", Attributes + "track_started_seconds_ago" };
            }
        }
    }

    public static class DeeplinkParameters
    {
        /// <summary>
        /// A single attribute holding the deep link's reference.
        /// </summary>
        public static string[] All { get { return new string[] { Attributes + "linkref" }; } }
    }
}
