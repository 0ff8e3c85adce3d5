/*
 * Builds and sends the game's analytics events. The Track methods fill a string-keyed parameter
 * dictionary with event-specific keys. They then call the shared Add*Parameters helpers, which
 * read global state from App.Instance, GameConfigHandler.Instance and Unity's Application, and
 * pass the dictionary with an event name to Analytics.TrackEvent. Keys are grouped by prefix
 * (application:, client:, attributes:, attribution:, root:), and many values are turned into
 * strings first. Helpers write through the dictionary indexer, so a later write to the same key
 * replaces an earlier one and call order decides what is sent.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

/// <summary>
/// Static facade that turns game state into analytics events; apart from SessionStartTime it keeps
/// no state, and every call reads the live profile and config at the moment it runs.
/// </summary>
public class PangolinAnalytics {
	/// <summary>
	/// UTC time stamped by TrackSessionStart just after the session.start event is sent; until that
	/// first call it holds DateTime's default value, DateTime.MinValue.
	/// </summary>
	public static DateTime SessionStartTime;

	/// <summary>
	/// These names match the literals typed inside TrackReward, TrackShopItemActivated and
	/// TrackMusicInterrupted, but those methods use their own literals, so editing a constant here
	/// does not change the name they emit.
	/// </summary>
	public const string EVENT_NAME_REWARD_RECEIVE = "reward.receive";
	public const string EVENT_NAME_BUNDLE_START = "bundle.start";
	public const string EVENT_INTERUPT = "music.interrupt";

	public PangolinAnalytics() {}
	
	public static void Init() {
	}

	/// <summary>
	/// Reads the session id straight from the Analytics singleton on each call, so it reflects
	/// whatever session that instance currently holds.
	/// </summary>
	public static Guid GetSessionId() {
		return Analytics.GetInstance().SessionId;
	}

	/// <summary>
	/// Reports login to AnalyticsLoggerManager with the profile's server id (or local id, as the
	/// profile method chooses) and a fixed build string; it needs App.Instance and its Profile to
	/// be set.
	/// </summary>
	protected virtual void DoOnLoggedIn() {
		var profile = App.Instance.Profile;
		AnalyticsLoggerManager.instance.OnLoggedIn(profile.GetServerOrLocalClide(), "1.39.1.5667");
	}

	/// <summary>
	/// Adds the attribution id and provider name only when the build flag is on; with the flag off
	/// the dictionary is left untouched and events carry no attribution keys.
	/// </summary>
	public static void AddAttributionParameters(Dictionary<string, object> parameters) {
		if ( AppConfig.APPSFLYERENABLED ) {
			parameters["attribution:id"] = AppsFlyer.getAppsFlyerId();
			parameters["attribution:provider"] = "AppsFlyer";
		}
	}
	
	/// <summary>
	/// Returns a fixed string compiled into the code; nothing is looked up at run time.
	/// </summary>
	public static string GetAppId() {
		var id = "YOUR_ANALYTICS_APP_ID";

		return id;
	}

	/// <summary>
	/// Stamps build and config identity on an event. The app version and title are fixed literals,
	/// the config version comes from GameConfigHandler.Instance, which must already exist, and the
	/// engine version and package id come from Unity's Application.
	/// </summary>
	public static void AddApplicationParameters(Dictionary<string, object> parameters) {
		parameters["application:app_id"] = GetAppId();
		parameters["application:app_version"] = "1.39.1.5667";
		parameters["application:config_version"] = GameConfigHandler.Instance.Version;
		parameters["application:unity_version"] = Application.unityVersion;
		parameters["application:package_name"] = Application.identifier;
		parameters["application:title"] = "Fastlane: Road to Revenge";
	}
	
	/// <summary>
	/// The null-tolerant helper: with no App.Instance it adds nothing, and with no profile it skips
	/// the two player ids but still reports the connection.
	/// </summary>
	public static void AddClientParameters(Dictionary<string, object> parameters) {
		if( App.Instance != null ) {
			PlayerProfile profile = App.Instance.Profile;
			if( profile != null ) {
				parameters["client:player_id"] = profile.ServerClide;
				parameters["client:player_local_id"] = profile.LocalClide;
			}
			
			// Sends the network state's name in lower case, so an enum value named Online is sent
			// as "online". When the network object is missing the fixed marker string is sent
			// instead.
			parameters["client:connection"] = App.Instance.Network != null ? App.Instance.Network.State.ToString().ToLower() : "NetworkNotInitialised";
		}
	}

	/// <summary>
	/// Sends A/B test assignments that are encoded after a '+' in the config version as
	/// name=variant pairs separated by ';'.
	/// </summary>
	public static void AddTestingParameters(Dictionary<string, object> parameters) {
		var version = GameConfigHandler.Instance.Data.GetVersion();

		// If there is no '+', or the '+' is the last character, the condition fails and no
		// root:testing key is written at all. An empty array is never sent from that case. The
		// version string must not be null, because IndexOf is called on it.
		var delimiterPosition = version.IndexOf('+');
		if( delimiterPosition != -1 && delimiterPosition + 1 < version.Length ) {
			var variantsString = version.Substring(delimiterPosition + 1);

			var splitVariants = variantsString.Split(';');

			// Worked example: "12+abTest=B;shop=A;;bad" yields the parts "abTest=B", "shop=A", ""
			// and "bad". The empty part is dropped, and "bad" splits into one piece and is
			// dropped. The result is two entries, {name:abTest, variant:B} and {name:shop,
			// variant:A}. A part like "x=y=z" splits into three pieces and is also skipped.
			parameters["root:testing"] = splitVariants
				.Where(variantPart => variantPart.Length > 0)
				.Select(variantPart => variantPart.Split('='))
				.Where(variantSplitArray => variantSplitArray.Length == 2)
				.Select(variantSplitArray => {
					// Each surviving pair becomes its own small dictionary, so the event carries
					// an array of name/variant objects rather than flat keys.
					var res = new Dictionary<string, object>();
					res.Add("name", variantSplitArray[0]);
					res.Add("variant", variantSplitArray[1]);
					return res;
				})
				.ToArray();
		}
	}

	/// <summary>
	/// Reports the current vehicle's loadout. Nothing is null-checked, so App.Instance, the
	/// profile, its garage and a current vehicle with a known template must all exist.
	/// </summary>
	public static void AddVehicleParameters(Dictionary<string, object> parameters) {
		var profile = App.Instance.Profile;
		VehicleProfileTO vehicle = profile.Garage.CurrentVehicle;
		VehicleTemplate vehicleTemplate = GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(vehicle.Template);
		
		parameters["attributes:vehicle_id"] = vehicleTemplate.id;
		// Weapon and armor levels come from the garage for this specific vehicle.
		parameters["attributes:main_weapon_1_level"] = profile.Garage.GetUpgradeLevel(vehicle, UpgradeType.MainWeapon1).ToString();
		parameters["attributes:main_weapon_2_level"] = profile.Garage.GetUpgradeLevel(vehicle, UpgradeType.MainWeapon2).ToString();
		parameters["attributes:side_weapon_1_level"] = profile.Garage.GetUpgradeLevel(vehicle, UpgradeType.SideWeapon1).ToString();
		parameters["attributes:side_weapon_2_level"] = profile.Garage.GetUpgradeLevel(vehicle, UpgradeType.SideWeapon2).ToString();
		parameters["attributes:side_weapon_3_level"] = profile.Garage.GetUpgradeLevel(vehicle, UpgradeType.SideWeapon3).ToString();
		parameters["attributes:armor_level"] = profile.Garage.GetUpgradeLevel(vehicle, UpgradeType.Armor).ToString();
		// The pickup levels Pickup1 to Pickup5 are read from the profile rather than the garage,
		// so they do not depend on which vehicle is current. They map in order to nitro, magnet,
		// repair, score multiplier and double fire.
		parameters["attributes:nitro_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup1).ToString();
		parameters["attributes:magnet_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup2).ToString();
		parameters["attributes:repair_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup3).ToString();
		parameters["attributes:score_multiplier_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup4).ToString();
		parameters["attributes:double_fire_level"] = profile.GetUpgradeLevel(UpgradeType.Pickup5).ToString();
		
		// The three transformation vehicles are taken by fixed position 0, 1 and 2 in the
		// transformation database, so that database must hold at least three entries in this
		// order. Each reports its Buff upgrade level.
		var talon = profile.Garage.GetVehicleTO(GameConfigHandler.Instance.Data.TransformationVehicleDatabase[0]);
		parameters["attributes:talon_level"] = profile.Garage.GetUpgradeLevel(talon, UpgradeType.Buff).ToString();
		var vulcan = profile.Garage.GetVehicleTO(GameConfigHandler.Instance.Data.TransformationVehicleDatabase[1]);
		parameters["attributes:vulcan_level"] = profile.Garage.GetUpgradeLevel(vulcan, UpgradeType.Buff).ToString();
		var tempest = profile.Garage.GetVehicleTO(GameConfigHandler.Instance.Data.TransformationVehicleDatabase[2]);
		parameters["attributes:tempest_level"] = profile.Garage.GetUpgradeLevel(tempest, UpgradeType.Buff).ToString();
	}

	/// <summary>
	/// Adds the race summary shared by race.end and race.death. It reads the session's player,
	/// score tracking, stats scoped to the race, boosts, balances and vehicle, and none of these is
	/// null-checked.
	/// </summary>
	public static void AddCommonRaceParameters(GameSessionModel gameSession, Dictionary<string, object> parameters) {
		LeagueRoomEntryTemplate leaguePlayerCountTemplate = GameConfigHandler.Instance.GetLeagueRoomEntry(gameSession.Player);
		// The league multiplier is sent only when a room entry is found for the player; otherwise
		// the key is absent, not zero. It is stored unconverted, unlike the string values below.
		if( leaguePlayerCountTemplate != null ) {
			parameters["attributes:race_league_multiplier"] = leaguePlayerCountTemplate.multiplier;
		}
		parameters["attributes:race_id"] = gameSession.RaceID.ToString();
		parameters["attributes:player_level"] = gameSession.Player.Resources.Get(ResourceType.Level).ToString();
		parameters["attributes:race_league"] = gameSession.Player.LeagueTier.ToString();
		parameters["attributes:race_position_start"] = gameSession.Player.LeaguePosition.ToString();
		parameters["attributes:race_time"] = gameSession.DriveTime.ToString();
		parameters["attributes:race_total_score"] = gameSession.ScoreTracking.TotalScore.ToString();
		parameters["attributes:race_distance_score"] = gameSession.ScoreTracking.DistanceScore.ToString();
		parameters["attributes:race_kill_score"] = gameSession.ScoreTracking.KillScore.ToString();
		parameters["attributes:race_bonus_score"] = gameSession.ScoreTracking.BonusScore.ToString();
		parameters["attributes:race_pickup_transformations"] = gameSession.Player.Stats.Get(StatType.PickupTransformation, StatScopeType.Race).ToString();
		parameters["attributes:race_pickup_speed_boost"] = gameSession.Player.Stats.Get(StatType.PickupSpeedBoost, StatScopeType.Race).ToString();
		parameters["attributes:race_pickup_score_multiplier"] = gameSession.Player.Stats.Get(StatType.PickupScoreMultiplier, StatScopeType.Race).ToString();
		parameters["attributes:vehicles_destroyed"] = gameSession.Player.Stats.Get(StatType.VehiclesDestroyed, StatScopeType.Race).ToString();
		parameters["attributes:rivals_destroyed"] = gameSession.Player.Stats.Get(StatType.RivalsKilled, StatScopeType.Race).ToString();
		parameters["attributes:race_league_boss_defeated"] = gameSession.LeaguePromotionBossDefeated.ToString();
		parameters["attributes:race_last_obstacle"] = gameSession.LastObstacleSpawned.ToString();
		parameters["attributes:race_last_obstacle_time"] = gameSession.LastObstacleSpawnTime.ToString();
		parameters["attributes:race_continues_used"] = gameSession.ContinueCount.ToString();
		parameters["attributes:race_premium_spent"] = gameSession.PremiumSpent.ToString();
		
		// Boost selection is sent as the literal strings "True" or "False", checked by the
		// resource that measures each boost's quantity. The matching balance_* keys below report
		// how many of each the player still holds.
		parameters["attributes:boost_megaboost"] = gameSession.Player.RaceBoosts.IsSelectedByQuantityResource(ResourceType.BoostPickupTimeIncrease) ? "True" : "False";
		parameters["attributes:boost_startnitro"] = gameSession.Player.RaceBoosts.IsSelectedByQuantityResource(ResourceType.BoostInitialNitro) ? "True" : "False";
		parameters["attributes:boost_xpdoubler"] = gameSession.Player.RaceBoosts.IsSelectedByQuantityResource(ResourceType.BoostXpIncrease) ? "True" : "False";

		parameters["attributes:balance_megaboost"] = gameSession.Player.Resources.Get(ResourceType.BoostPickupTimeIncrease).ToString();
		parameters["attributes:balance_startnitro"] = gameSession.Player.Resources.Get(ResourceType.BoostInitialNitro).ToString();
		parameters["attributes:balance_xpdoubler"] = gameSession.Player.Resources.Get(ResourceType.BoostXpIncrease).ToString();
		
		parameters["attributes:ig_cash_balance"] = gameSession.Player.Resources.Get(ResourceType.SoftCurrency1).ToString();
		parameters["attributes:ig_fuel_balance"] = gameSession.Player.Resources.Get(ResourceType.SoftCurrency2).ToString();
		parameters["attributes:ig_gem_balance"] = gameSession.Player.Resources.Get(ResourceType.PremiumCurrency).ToString();
		parameters["attributes:ig_xp_balance"] = gameSession.Player.Resources.Get(ResourceType.Xp).ToString();
		// The vault gem balance is read from Player.Vault, separate from the spendable gem balance
		// in Resources just above.
		parameters["attributes:ig_vault_gem_balance"] = gameSession.Player.Vault.Get(ResourceType.PremiumCurrency).ToString();
		
		VehicleProfileTO vehicle = gameSession.PlayerVehicle.Definition;
		// A non-zero body wins: body 3 gives "body_3". With body 0 the livery and skin are
		// combined instead, so livery 2 and skin 5 give "paint_2_5".
		if(vehicle.CurrentBody != 0) {
			parameters["attributes:vehicle_visuals"] = "body_" + vehicle.CurrentBody;
		} else {
			parameters["attributes:vehicle_visuals"] = "paint_" + vehicle.CurrentLivery + "_" + vehicle.CurrentSkin;
		}
	}
	
	/// <summary>
	/// Sends session.start with application, client, attribution and testing data. SessionStartTime
	/// is set only after TrackEvent returns, so the timestamp marks the moment the event was sent.
	/// </summary>
	public static void TrackSessionStart() {
		var eventName = "session.start";
		var parameters = new Dictionary<string, object>();
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		AddAttributionParameters(parameters);
		AddTestingParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);
		
		SessionStartTime = DateTime.UtcNow;
	}
	
	/// <summary>
	/// Sends the same four helper groups as session start, plus whatever
	/// Analytics.AddSessionEndParameters contributes. Those are added last, so on a key clash they
	/// win.
	/// </summary>
	public static void TrackSessionEnd() {
		var eventName = "session.end";
		var parameters = new Dictionary<string, object>();
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		AddAttributionParameters(parameters);
		AddTestingParameters(parameters);
		Analytics.AddSessionEndParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);
	}
	
	/// <summary>
	/// Event-specific key first, then helpers. The helpers use different prefixes, so the page name
	/// is not overwritten.
	/// </summary>
	public static void TrackAppView(string appFunnelPage) {
		var eventName = "app.view";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:app_funnel_page"] = appFunnelPage;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);
	}
	
	public static void TrackAppCrash() {
		var eventName = "app.crash";
		var parameters = new Dictionary<string, object>();
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);
	}
	
	/// <summary>
	/// The three ad methods differ only in the event name passed on; the shared body lives in
	/// TrackAd.
	/// </summary>
	public static void TrackAdOffer(AdsType type, long timeRemaining, string reward) {
		var eventName = "ad.offer";
		TrackAd(eventName, type, timeRemaining, reward);
	}
	
	public static void TrackAdStart(AdsType type, long timeRemaining, string reward) {
		var eventName = "ad.start";
		TrackAd(eventName, type, timeRemaining, reward);
	}
	
	public static void TrackAdComplete(AdsType type, long timeRemaining, string reward) {
		var eventName = "ad.complete";
		TrackAd(eventName, type, timeRemaining, reward);
	}
	
	/// <summary>
	/// ad_format is stored as the AdsType value itself, while the remaining time is turned into a
	/// string; the reward text is passed through as given.
	/// </summary>
	private static void TrackAd(string eventName, AdsType type, long timeRemaining, string reward) {
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:ad_format"] = type;
		parameters["attributes:ad_time_remaining"] = timeRemaining.ToString();
		parameters["attributes:ad_reward"] = reward;
		
		AddApplicationParameters(parameters);	
		AddClientParameters(parameters);

		Analytics.TrackEvent(eventName, parameters);
	}
	
	/// <summary>
	/// Reads the profile image and device language directly; App.Instance and its Profile must be
	/// set, even though AddClientParameters later tolerates their absence.
	/// </summary>
	public static void TrackUserProperties() {
		var eventName = "user.properties";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:player_profile_image"] = App.Instance.Profile.ProfileImage;
		parameters["attributes:player_language"] = DeviceSettings.Language;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);
	}

	/// <summary>
	/// Reports the start of a bundle purchase, but only for shop items that resolve to an IAP
	/// chest; for anything else it returns before building parameters, and no event is sent.
	/// </summary>
	public static void TrackShopItemActivated(ShopItemTemplate itemTemplate) {
		var iapChest = App.Instance.Profile.Shop.GetIapChestTemplate(itemTemplate);
		if( iapChest == null ) return;
		
		var eventName = "bundle.start";
		var skuDetails = PangolinIAP.GetSkuDetails(iapChest);
		var skuProduct = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(iapChest.sku_id);
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:iap_crate_id"] = iapChest.id;
		// Missing store SKU details do not stop the event. Both the local currency and local price
		// fall back to the marker "MissingSkuDetails", so a store lookup failure is still visible
		// in the data.
		parameters["attributes:iap_local_currency"] = skuDetails != null ? skuDetails.CurrencyCode : "MissingSkuDetails";
		parameters["attributes:iap_local_paid"] = skuDetails != null ? skuDetails.GetPriceValue() : "MissingSkuDetails";
		parameters["attributes:iap_sku"] = iapChest.sku_id;
		// The nominal USD cents come from the config SKU database, not from the store. The SKU
		// lookup result is used without a null check, so the chest's sku_id must exist in config.
		parameters["attributes:iap_usd_cents"] = skuProduct.nominalUsdCentsValue;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);
	}
	
	public static void TrackReward(Reward reward, string reward_source, string item, long quantity) {
		var eventName = "reward.receive";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:ig_item"] = item;
		// The item group is the runtime class name of the reward object, so a subclass reports its
		// own name. A null reward is sent as "UnknownReward" instead of failing.
		parameters["attributes:ig_item_group"] = reward != null ? reward.GetType().Name : "UnknownReward";
		parameters["attributes:ig_item_quantity"] = quantity.ToString();
		parameters["attributes:reward_source"] = reward_source;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);				
	}

	/// <summary>
	/// Sends one race.end summary, then seven race.collect events. Four are resource totals
	/// gathered during the session, and three are pickup counts from race-scoped stats. All seven
	/// are sent even when the amount is zero.
	/// </summary>
	public static void TrackRaceEnd(GameSessionModel gameSession) {
		string eventName = "race.end";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		// Race and vehicle keys are added after application and client keys. They use the
		// attributes: prefix, so the order does not cause overwrites here.
		AddCommonRaceParameters(gameSession, parameters);
		AddVehicleParameters(parameters);
		
		Analytics.TrackEvent(eventName, parameters);
		
		// These calls pick the ResourceType/int overload and are grouped as "Resource"; the three
		// stat calls below pass a string name and pick the string/long overload, grouped as
		// "Pickup".
		TrackRaceCollect(gameSession, ResourceType.SoftCurrency1, gameSession.SessionResources.Get(ResourceType.SoftCurrency1));
		TrackRaceCollect(gameSession, ResourceType.PremiumCurrency, gameSession.SessionResources.Get(ResourceType.PremiumCurrency));
		TrackRaceCollect(gameSession, ResourceType.Xp, gameSession.SessionResources.Get(ResourceType.Xp));
		TrackRaceCollect(gameSession, ResourceType.PickupCurrency1, gameSession.SessionResources.Get(ResourceType.PickupCurrency1));

		TrackRaceCollect(gameSession, StatType.PickupTransformation.ToString(), gameSession.Player.Stats.Get(StatType.PickupTransformation, StatScopeType.Race));
		TrackRaceCollect(gameSession, StatType.PickupScoreMultiplier.ToString(), gameSession.Player.Stats.Get(StatType.PickupScoreMultiplier, StatScopeType.Race));
		TrackRaceCollect(gameSession, StatType.PickupSpeedBoost.ToString(), gameSession.Player.Stats.Get(StatType.PickupSpeedBoost, StatScopeType.Race));
	}
	
	/// <summary>
	/// Overload for named pickup counts: the item is the caller's string, and the group is fixed to
	/// "Pickup".
	/// </summary>
	public static void TrackRaceCollect(GameSessionModel gameSession, string item, long amount) {
		string eventName = "race.collect";
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		parameters["attributes:race_id"] = gameSession.RaceID.ToString();
		parameters["attributes:ig_item"] = item;
		parameters["attributes:ig_item_group"] = "Pickup";
		parameters["attributes:ig_item_quantity"] = amount.ToString();

		Analytics.TrackEvent(eventName, parameters);
	}

	/// <summary>
	/// Overload for resources: the item is the ResourceType's enum name, and the group is fixed to
	/// "Resource".
	/// </summary>
	public static void TrackRaceCollect(GameSessionModel gameSession, ResourceType type, int amount) {
		string eventName = "race.collect";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		parameters["attributes:race_id"] = gameSession.RaceID.ToString();
		parameters["attributes:ig_item"] = type.ToString();
		parameters["attributes:ig_item_group"] = "Resource";
		parameters["attributes:ig_item_quantity"] = amount.ToString();

		Analytics.TrackEvent(eventName, parameters);		
	}

	/// <summary>
	/// Adds session parameters from Analytics and the full race summary, then the cause of death as
	/// type_id; a damage source of type X and id 4 gives "X_4". The damage source must not be null.
	/// </summary>
	public static void TrackRaceDeath(GameSessionModel gameSession, DamageSource damageSource) {
		string eventName = "race.death";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.AddSessionParameters(parameters);
		
		AddCommonRaceParameters(gameSession, parameters);
		
		parameters["attributes:race_death"] = damageSource.type + "_" + damageSource.id;
		
		Analytics.TrackEvent(eventName, parameters);
	}
	
	/// <summary>
	/// Shop purchases use the item id alone with the group "ShopItem"; the spend keys are added
	/// only when the item has a cost.
	/// </summary>
	public static void TrackIGPurchase(ShopItemTemplate item) {
		var parameters = new Dictionary<string, object>();
		parameters["attributes:ig_item"] = item.Id;
		parameters["attributes:ig_item_group"] = "ShopItem";
		parameters["attributes:ig_item_quantity"] = "1";
		if( item.Cost != null ) {
			parameters["attributes:ig_currency_type_spend"] = item.Cost.type.ToString();
			parameters["attributes:ig_currency_quantity_spend"] = item.Cost.amount.ToString();
		}
		TrackIGPurchase(parameters);
	}
	
	/// <summary>
	/// Upgrade purchases encode id, upgrade and level into one item string. For example, id "car7",
	/// upgrade Armor and level 3 with category "Garage" give item "car7|Armor|3" and group
	/// "Garage|Upgrade".
	/// </summary>
	public static void TrackIGPurchase(string id, string category, UpgradeType upgrade, int level, Resource cost = null) {
		var parameters = new Dictionary<string, object>();
		parameters["attributes:ig_item"] = string.Format("{0}|{1}|{2}", id, upgrade, level);
		parameters["attributes:ig_item_group"] = string.Format("{0}|Upgrade", category);
		parameters["attributes:ig_item_quantity"] = "1";
		if( cost != null ) {
			parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
			parameters["attributes:ig_currency_quantity_spend"] = cost.amount.ToString();
		}
		TrackIGPurchase(parameters);
	}
	
	/// <summary>
	/// Plain purchases keep the id as the item; Format turns a null id into an empty string, and
	/// the group gets the suffix "|Purchase".
	/// </summary>
	public static void TrackIGPurchase(string id, string category, Resource cost = null) {
		var parameters = new Dictionary<string, object>();
		parameters["attributes:ig_item"] = string.Format("{0}", id);
		parameters["attributes:ig_item_group"] = string.Format("{0}|Purchase", category);
		parameters["attributes:ig_item_quantity"] = "1";
		if( cost != null ) {
			parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
			parameters["attributes:ig_currency_quantity_spend"] = cost.amount.ToString();
		}
		TrackIGPurchase(parameters);
	}
	
	/// <summary>
	/// Unlocks encode "id|upgrade" with no level, and the group gets the suffix "|Unlock". Leaving
	/// out the cost simply omits the two spend keys.
	/// </summary>
	public static void TrackIGPurchase(string id, string category, UpgradeType upgrade, Resource cost = null) {
		var parameters = new Dictionary<string, object>();
		parameters["attributes:ig_item"] = string.Format("{0}|{1}", id, upgrade);
		parameters["attributes:ig_item_group"] = string.Format("{0}|Unlock", category);
		parameters["attributes:ig_item_quantity"] = "1";
		if( cost != null ) {
			parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
			parameters["attributes:ig_currency_quantity_spend"] = cost.amount.ToString();
		}
		TrackIGPurchase(parameters);
	}

	/// <summary>
	/// Shared sink for every ig.purchase event, including the holiday upgrade path. It adds helpers
	/// and then four current balances through the indexer, so any balance keys the caller already
	/// set are replaced. The balances are read at the moment of this call.
	/// </summary>
	public static void TrackIGPurchase(Dictionary<string, object> parameters) {
		var action = "ig.purchase";
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		parameters["attributes:ig_gem_balance"] = App.Instance.Profile.Resources.Get(ResourceType.PremiumCurrency).ToString();
		parameters["attributes:ig_cash_balance"] = App.Instance.Profile.Resources.Get(ResourceType.SoftCurrency1).ToString();
		parameters["attributes:ig_fuel_balance"] = App.Instance.Profile.Resources.Get(ResourceType.SoftCurrency2).ToString();
		parameters["attributes:ig_xp_balance"] = App.Instance.Profile.Resources.Get(ResourceType.Xp).ToString();
		
		Analytics.TrackEvent(action, parameters);
	}

	/// <summary>
	/// Records a purchase blocked by missing funds. The shortfall goes under the spend-quantity key
	/// as a raw int, and the cost must not be null because its type is read.
	/// </summary>
	public static void TrackInGameInsufficientPurchase(string itemId, Resource cost, int missingAmount) {
		var action = "ig.insufficient";
		var parameters = new Dictionary<string, object>();

		AddApplicationParameters(parameters);
		AddClientParameters(parameters);

		parameters["attributes:ig_currency_quantity_spend"] = missingAmount;
		parameters["attributes:ig_currency_type_spend"] = cost.type.ToString();
		parameters["attributes:ig_item"] = itemId;
		parameters["attributes:ig_item_quantity"] = "1";

		Analytics.TrackEvent(action, parameters);
	}
	
	/// <summary>
	/// The live event id is added only when it is non-empty. The active mission count falls back to
	/// 0 when the app, profile or mission list is missing, so the event can still be built early in
	/// startup.
	/// </summary>
	public static void TrackMissionStart(string missionId, string liveEventId) {
		var action = "mission.start";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:mission_id"] = missionId;
		if( !string.IsNullOrEmpty(liveEventId) ) {
			parameters["attributes:live_event_id"] = liveEventId;
		}
		parameters["attributes:mission_active_num"] = App.Instance != null && App.Instance.Profile != null && App.Instance.Profile.Missions != null ? App.Instance.Profile.Missions.ActiveMissionCount : 0;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(action, parameters);
	}
	
	/// <summary>
	/// Same shape as mission.start, with its own event name; the count is read when the event is
	/// sent.
	/// </summary>
	public static void TrackMissionComplete(string missionId, string liveEventId) {
		var action = "mission.complete";
		var parameters = new Dictionary<string, object>();

		parameters["attributes:mission_id"] = missionId;
		if( !string.IsNullOrEmpty(liveEventId) ) {
			parameters["attributes:live_event_id"] = liveEventId;
		}
		parameters["attributes:mission_active_num"] = App.Instance != null && App.Instance.Profile != null && App.Instance.Profile.Missions != null ? App.Instance.Profile.Missions.ActiveMissionCount : 0;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(action, parameters);
	}
	
	/// <summary>
	/// Same parameter set again for the claim step; the three mission methods differ only in the
	/// event name.
	/// </summary>
	public static void TrackMissionClaimed(string missionId, string liveEventId) {
		var action = "mission.claimed";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:mission_id"] = missionId;
		if( !string.IsNullOrEmpty(liveEventId) ) {
			parameters["attributes:live_event_id"] = liveEventId;
		}
		parameters["attributes:mission_active_num"] = App.Instance != null && App.Instance.Profile != null && App.Instance.Profile.Missions != null ? App.Instance.Profile.Missions.ActiveMissionCount : 0;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);		
		
		Analytics.TrackEvent(action, parameters);
	}

	/// <summary>
	/// The phase number is sent as a string next to the flow and phase names given by the caller.
	/// </summary>
	public static void TrackTutorial(string onboarding_flow_name, int tutorial_phase, string tutorial_name) {
		var action = "tutorial.progress";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:tutorial_flow"] = onboarding_flow_name;
		parameters["attributes:tutorial_phase_id"] = tutorial_phase.ToString();
		parameters["attributes:tutorial_phase_name"] = tutorial_name;
		
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(action, parameters);
	}

	/// <summary>
	/// Sends the A/B assignments first, so a config change shows the newly parsed variants; after
	/// that come session, application and client keys.
	/// </summary>
	public static void TrackConfigChange() {
		var action = "config.change";
		var parameters = new Dictionary<string, object>();

		AddTestingParameters(parameters);

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(action, parameters);
	}
	
	/// <summary>
	/// Carries no event-specific keys, only testing, session, application and client data.
	/// </summary>
	public static void TrackAppleMusicSync() {
		var action = "applemusicsync.success";
		var parameters = new Dictionary<string, object>();

		AddTestingParameters(parameters);

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(action, parameters);
	}
	
	/// <summary>
	/// The link reference is stored first. The helpers that follow write other keys, so it is kept
	/// as given.
	/// </summary>
	public static void TrackDeeplinkHandled(string linkref) {
		var action = "deeplinkhandled.success";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:linkref"] = linkref;
		
		AddTestingParameters(parameters);

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(action, parameters);
	}
	
	/// <summary>
	/// Same parameters as the handled-link event, with a different event name.
	/// </summary>
	public static void TrackDeeplinkRedeem(string linkref) {
		var action = "deeplinkredeem.success";
		var parameters = new Dictionary<string, object>();
		
		parameters["attributes:linkref"] = linkref;
		
		AddTestingParameters(parameters);

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		
		Analytics.TrackEvent(action, parameters);
	}
	
	/// <summary>
	/// The elapsed time is formatted to two decimals, so 12.345 becomes "12.35" and 3 becomes
	/// "3.00". The decimal separator follows the current culture.
	/// </summary>
	public static void TrackMusicInterrupted(string currentTrackArtist, string currentTrackName, string skipAction, double secondsPlayedFor) {
		var action = "music.interrupt";
		// The collection initializer uses Add, which throws on a duplicate key, unlike the indexer
		// used by the helpers called afterwards.
		var parameters = new Dictionary<string, object>{
			{"attributes:artist_name", currentTrackArtist},
			{"attributes:track_name", currentTrackName},
			{"attributes:interrupt_action", skipAction},
			{"attributes:track_started_seconds_ago", secondsPlayedFor.ToString("0.00")}
		};

		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.AddSessionParameters(parameters);
		Analytics.TrackEvent(action, parameters);
	}

    /// <summary>
    /// The alliance events put the alliance id and name under the client: prefix. These keys differ
    /// from the player_id, player_local_id and connection keys that AddClientParameters writes, so
    /// they survive it.
    /// </summary>
    public static void TrackAllianceCreated(pelvotro.alliances.IAlliance alliance) {
        var action = "alliance.create";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name}
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }
    
    public static void TrackAllianceJoined(pelvotro.alliances.IAlliance alliance) {
        var action = "alliance.join";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name}
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }
    
    /// <summary>
    /// The kicked member's id is added next to the alliance identity.
    /// </summary>
    public static void TrackAllianceMemberKicked(pelvotro.alliances.IAlliance alliance, string allianceMemberId) {
        var action = "alliance.kick";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name},
            {"client:member_id", allianceMemberId}
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }

    public static void TrackAllianceLeave(pelvotro.alliances.IAlliance alliance) {
        var action = "alliance.leave";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name}
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }
    
    /// <summary>
    /// The new role is sent as the caller's string.
    /// </summary>
    public static void TrackAllianceMemberRoleUpdate(pelvotro.alliances.IAlliance alliance, string allianceRole) {
        var action = "alliance.role.update";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name},
            {"client:alliance_role", allianceRole}
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }

    public static void TrackAllianceJoinRequested(pelvotro.alliances.IAlliance alliance) {
        var action = "alliance.joinrequest.sent";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name}
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }
    
    public static void TrackAllianceJoinRequestCancelled(pelvotro.alliances.IAlliance alliance) {
        var action = "alliance.joinrequest.cancel";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name}
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }

    /// <summary>
    /// The trailing comma in the initializer is allowed in C# and adds no entry.
    /// </summary>
    public static void TrackAllianceJoinRequestAccepted(pelvotro.alliances.IAlliance alliance, string allianceMemberId) {
        var action = "alliance.joinrequest.accept";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name},
            {"client:member_id", allianceMemberId},
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }

    public static void TrackAllianceJoinRequestRejected(pelvotro.alliances.IAlliance alliance, string allianceMemberId) {
        var action = "alliance.joinrequest.reject";
        var parameters = new Dictionary<string, object> {
            {"client:alliance_id", alliance.Id},
            {"client:alliance_name", alliance.Data.name},
            {"client:member_id", allianceMemberId},
        };

		Analytics.AddSessionParameters(parameters);
		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
    }

	/// <summary>
	/// Records the account moved from and the login route as the LoginBy enum's name; the player
	/// ids from AddClientParameters describe the account the event is sent from.
	/// </summary>
	public static void TrackAccountMigration(string fromClide, pelvotro.rpc.userservice.LoginBy loginBy) {
		var action = "account.migration";
		var parameters = new Dictionary<string, object>();

		parameters["attributes:migration_from_clide"] = fromClide;
		parameters["attributes:migration_login_by"] = loginBy.ToString();

		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
	}

	/// <summary>
	/// Sends only the holiday id beside the common keys; the holiday config must not be null.
	/// </summary>
	public static void TrackHolidayRegistration(HolidayConfig holiday) {
		var action = "holiday.registration";
		var parameters = new Dictionary<string, object>();

		parameters["attributes:holiday_id"] = holiday.id;

		AddApplicationParameters(parameters);
		AddClientParameters(parameters);
		Analytics.TrackEvent(action, parameters);
	}

	/// <summary>
	/// Holiday upgrades are encoded as "type|stars|level" with the fixed group "Holiday|Upgrade".
	/// They go through the shared ig.purchase sink, so they get the same balances as other in-game
	/// purchases.
	/// </summary>
	public static void TrackHolidayUpgradePurchase(HolidayVehicleUpgrade upgrade) {
		var parameters = new Dictionary<string, object>();
		parameters["attributes:ig_item"] = string.Format("{0}|{1}|{2}", upgrade.upgradeType, upgrade.stars, upgrade.level);
		parameters["attributes:ig_item_group"] = "Holiday|Upgrade";
		parameters["attributes:ig_item_quantity"] = "1";
		if( upgrade.cost != null ) {
			parameters["attributes:ig_currency_type_spend"] = upgrade.cost.type.ToString();
			parameters["attributes:ig_currency_quantity_spend"] = upgrade.cost.amount.ToString();
		}
		TrackIGPurchase(parameters);
	}
}
