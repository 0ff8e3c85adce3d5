/*
 * Registers the game's analytics event schemas on top of the common ones. InitSchema lets
 * CommonObjectSchema register first, then appends one EventSchema per event name to EventSchemas,
 * in the order written. Each schema is a fluent chain that starts from a name and an empty
 * ObjectSchema array, adds the root parameter group through AddAll, and then adds named groups
 * "client", "session", "application" and "attributes" holding parameter-name arrays. The three
 * race events take the whole SessionParameters group through AddAll, while every later event
 * declares a "session" group of just session_id and start_time. Client and application lists
 * repeat across schemas, so events differ mainly in where their attributes come from, and
 * app.crash declares none.
 */
using System.Linq;
using System;

using UnityEngine;

/// <summary>
/// EventSchemas is not declared in this class, and every schema below is added to it after
/// base.InitSchema has run. Each block writes out its own session and application string arrays, so
/// editing those lists in one event leaves every other event unchanged. Editing a shared static
/// list such as PangolinClientParameters.All or AllianceParameters.All, by contrast, changes every
/// schema that reads it.
/// </summary>
public class PangolinObjectSchemaMapper : CommonObjectSchema
{
    /// <summary>
    /// Attributes come from shared static name lists, so editing one list changes every schema that
    /// uses it. RaceParameters.All feeds race.end and race.death. InGamePurchaseParameters.All
    /// feeds race.collect, the in-game purchase and insufficient-balance schemas, and part of
    /// reward receive. InAppPurchaseParameters.All feeds the three iap events plus the
    /// config-change, music-sync and bundle-start schemas. Reward receive uses
    /// InGamePurchaseParameters.All followed by RewardsParameters.All, joined by Concat and ToArray
    /// from System.Linq. Lists of four and two names give one six-name array in that order, and a
    /// name found in both lists appears twice.
    /// </summary>
    protected override void InitSchema()
    {
        // Whatever CommonObjectSchema registers is in place before any game schema is appended,
        // and removing this call would skip that registration entirely. Among the game schemas,
        // mission start, complete and claimed share MissionsParameters.All, and the two deeplink
        // schemas share DeeplinkParameters.All. The tutorial, user-properties, app-view and
        // EVENT_INTERUPT schemas each take a list of their own.
        base.InitSchema();

        #region Pangolin Events
        // Race End Events
        EventSchemas.Add(
            new EventSchema("race.end"
                , new EventSchema.ObjectSchema[]{}
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.SessionParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("attributes", PangolinAnalyticEvents.RaceParameters.All)
            .Add("application", new string[]
                 {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
        );

        // Race Collect Events ( coins / gems )
        EventSchemas.Add(
            new EventSchema("race.collect"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.SessionParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("application", new string[]
                 {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InGamePurchaseParameters.All)
        );
        
        // Race Death Events
        EventSchemas.Add(
            new EventSchema("race.death"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.SessionParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("application", new string[]
                 {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.RaceParameters.All)
        );   

        // In Game Purchase Events
        EventSchemas.Add(
            new EventSchema(AnalyticsClient.EVENT_IG_PURCHASE
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InGamePurchaseParameters.All)
        );

        // Mission Start Events
        EventSchemas.Add(
            new EventSchema("mission.start"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.MissionsParameters.All)
        );

        // Mission Complete Events
        EventSchemas.Add(
            new EventSchema("mission.complete"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.MissionsParameters.All)
        );

        // Mission CLaimed Events
        EventSchemas.Add(
            new EventSchema("mission.claimed"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.MissionsParameters.All)
        );

        // Tutorial Progress Events
        EventSchemas.Add(
            new EventSchema("tutorial.progress"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.TutorialParameters.All)
        );

        // Update User Prop Events
        EventSchemas.Add(
            new EventSchema("user.properties"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.UserPropParameters.All)
        );
        
        // RECEIVE REWARD Events
        EventSchemas.Add(
            new EventSchema(PangolinAnalytics.EVENT_NAME_REWARD_RECEIVE
                , new EventSchema.ObjectSchema[]{}
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InGamePurchaseParameters.All.Concat(PangolinAnalyticEvents.RewardsParameters.All).ToArray())
        );

        // This is the first of three ad schemas, ad.offer, ad.start and ad.complete, built from
        // identical chains that differ only in the name string. All three read AdParameters.All,
        // so an attribute added to that list is declared for every ad event at once. The name here
        // is a literal, unlike schemas whose names come from constants such as
        // PangolinAnalytics.EVENT_NAME_REWARD_RECEIVE. Code sending this event therefore has to
        // spell "ad.offer" exactly as written here.
        EventSchemas.Add(
            new EventSchema("ad.offer"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AdParameters.All)
        );

        // ad.start repeats the ad.offer layout: the root group through AddAll,
        // PangolinClientParameters.All as client, session_id and start_time as session, and
        // app_id, app_version and config_version as application. The session and application
        // arrays are written out fresh in this block, so trimming them here would leave ad.offer
        // and ad.complete untouched. The client and attribute groups come from the same static
        // members as the other ad events and cannot diverge per event without a separate list.
        EventSchemas.Add(
            new EventSchema("ad.start"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AdParameters.All)
        );

        // ad.complete closes the ad group. The two schemas after it are app.view, whose attributes
        // come from AppViewParameters.All, and app.crash, the only schema in this method with no
        // "attributes" group. A crash event therefore declares only root, client, session and
        // application fields unless an attributes Add is appended to its chain.
        EventSchemas.Add(
            new EventSchema("ad.complete"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AdParameters.All)
        );
        

        // App view event
        EventSchemas.Add(
            new EventSchema("app.view"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AppViewParameters.All)
        );
	
		// App Crash Event
        EventSchemas.Add(
            new EventSchema("app.crash"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
			.Add("session", new string[]
				{
					CommonAnalyticEvents.SessionParameters.session_id,
					CommonAnalyticEvents.SessionParameters.start_time
				}
			)
			.Add("application", new string[]
				{
					CommonAnalyticEvents.ApplicationParameters.app_id,
					CommonAnalyticEvents.ApplicationParameters.app_version,
					CommonAnalyticEvents.ApplicationParameters.config_version
				}
			)
        );
	

        // Create Order event
        EventSchemas.Add(
            new EventSchema("iap.attempt"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InAppPurchaseParameters.All)
        );

        // IAP Success event
        EventSchemas.Add(
            new EventSchema("iap.success"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InAppPurchaseParameters.All)
        );

        // IAP Deferred event
        EventSchemas.Add(
            new EventSchema("iap.deferred"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InAppPurchaseParameters.All)
        );
            
        // Config Log Event
        EventSchemas.Add(
            new EventSchema(PangolinAnalyticEvents.EVENT_NAME_CONFIG_CHANGE
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InAppPurchaseParameters.All)
        );

        // AppleMusicSync Success event
        EventSchemas.Add(
            new EventSchema(PangolinAnalyticEvents.EVENT_NAME_APPLE_MUSIC_SYNC_SUCCESS
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InAppPurchaseParameters.All)
        );

        // DeeplinkRedeem Success event
        EventSchemas.Add(
            new EventSchema(PangolinAnalyticEvents.EVENT_NAME_DEEPLINK_REDEEM_SUCCESS
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.DeeplinkParameters.All)
        );

        // DeeplinkHandled Success event
        EventSchemas.Add(
            new EventSchema(PangolinAnalyticEvents.EVENT_NAME_DEEPLINK_HANDLED_SUCCESS
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.DeeplinkParameters.All)
        );

        // Bundle Start event
        EventSchemas.Add(
            new EventSchema(PangolinAnalytics.EVENT_NAME_BUNDLE_START
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InAppPurchaseParameters.All)
        );

        // Insufficient Balance Event
        EventSchemas.Add(
            new EventSchema(AnalyticsClient.EVENT_IG_INSUFFICIENT
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.InGamePurchaseParameters.All)
        );

        // Music interupt event
        EventSchemas.Add(
            new EventSchema(PangolinAnalytics.EVENT_INTERUPT, new EventSchema.ObjectSchema[] { })
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.MusicParameters.All)
        );

        // Alliance Events
        EventSchemas.Add(
            new EventSchema("alliance.create"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        // alliance.join is the second of nine alliance schemas, from alliance.create through
        // alliance.role.update, which differ only in their names. Every one takes
        // AllianceParameters.All as attributes, so a field that only one alliance action uses is
        // still declared for all nine. Giving one action its own fields needs a separate list for
        // that block.
        EventSchemas.Add(
            new EventSchema("alliance.join"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        // alliance.joinrequest.accept is the first of four joinrequest schemas: accept, cancel,
        // sent and reject. The dotted name is passed whole to the EventSchema constructor, and
        // nothing in this method relates it to alliance.join or to the other joinrequest names.
        // Each one therefore has to be registered on its own, and an action sent under a name
        // absent from this list has no schema declared in this method.
        EventSchemas.Add(
            new EventSchema("alliance.joinrequest.accept"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        // alliance.joinrequest.cancel takes the same application group as every other schema here.
        // The group names app_id, app_version and config_version one by one from
        // ApplicationParameters rather than adding a whole group config through AddAll. Only those
        // three application fields are declared, whatever else ApplicationParameters may define.
        EventSchemas.Add(
            new EventSchema("alliance.joinrequest.cancel"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );
        
        // alliance.joinrequest.sent follows the same chain. Each Add and AddAll call is made on
        // the value returned by the previous call, starting from the new EventSchema. The chain
        // has to stay unbroken from the constructor to the final Add so that the fully built
        // result is what EventSchemas.Add receives.
        EventSchemas.Add(
            new EventSchema("alliance.joinrequest.sent"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        // alliance.joinrequest.reject, like every non-race schema here, narrows the session group
        // to session_id and start_time. The race schemas instead pass the full SessionParameters
        // group config through AddAll. Copying a race block as the template for a new event would
        // therefore declare every session parameter rather than just these two.
        EventSchemas.Add(
            new EventSchema("alliance.joinrequest.reject"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        // alliance.kick gets its root fields from ParameterGroupConfig<RootParameters>.Instance
        // passed to AddAll, as every schema in this method does. That call is the only place root
        // parameters enter any schema here, so dropping the AddAll line from a block would leave
        // that event with no root fields declared.
        EventSchemas.Add(
            new EventSchema("alliance.kick"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        // alliance.leave reads its client group from PangolinClientParameters.All, the same member
        // every schema in this method uses. A change to that member reaches the race events,
        // app.crash and the alliance events alike, since no schema here declares client fields any
        // other way.
        EventSchemas.Add(
            new EventSchema("alliance.leave"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        // alliance.role.update is the last schema this method appends to EventSchemas. A new event
        // placed after it but still inside InitSchema and before #endregion is appended after it.
        // Like all the others, it is appended only after base.InitSchema has run.
        EventSchemas.Add(
            new EventSchema("alliance.role.update"
                , new EventSchema.ObjectSchema[] { }
            )
            .AddAll(CommonAnalyticEvents.ParameterGroupConfig<CommonAnalyticEvents.RootParameters>.Instance)
            .Add("client", PangolinAnalyticEvents.PangolinClientParameters.All)
            .Add("session", new string[]
                {
                    CommonAnalyticEvents.SessionParameters.session_id,
                    CommonAnalyticEvents.SessionParameters.start_time
                }
            )
            .Add("application", new string[]
                {
                    CommonAnalyticEvents.ApplicationParameters.app_id,
                    CommonAnalyticEvents.ApplicationParameters.app_version,
                    CommonAnalyticEvents.ApplicationParameters.config_version
                }
            )
            .Add("attributes", PangolinAnalyticEvents.AllianceParameters.All)
        );

        #endregion
    }
}
