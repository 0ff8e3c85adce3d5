/*
 * Lists, for six common event names, which parameter keys from CommonAnalyticEvents each event
 * carries. Each one is added to EventSchemas as an EventSchema after the base InitSchema runs.
 * AddAll takes a group singleton and adds its All keys, while Add takes a group name and only the
 * keys given. Session start takes six whole groups. Session end and the four performance events
 * take root and client in full plus chosen application and session keys.
 */
using UnityEngine;

public class CommonObjectSchema : ObjectSchemaMapper
{
    public CommonObjectSchema()
    {
    }

    protected override void InitSchema()
    {
        // The base setup runs first, so these schemas are appended after it.
        base.InitSchema ();

        // session.start takes every key of the root, application, attribution, client, device and
        // session groups: 6+6+2+2+15+3 = 34 keys.
        EventSchemas.Add(new EventSchema(CommonAnalyticEvents.Event_SessionStart)
            .AddAll<CommonAnalyticEvents.RootParameters>(CommonAnalyticEvents.RootParameters.Instance)
            .AddAll<CommonAnalyticEvents.ApplicationParameters>(CommonAnalyticEvents.ApplicationParameters.Instance)
            .AddAll<CommonAnalyticEvents.AttributionParameters>(CommonAnalyticEvents.AttributionParameters.Instance)
            .AddAll<CommonAnalyticEvents.ClientParameters>(CommonAnalyticEvents.ClientParameters.Instance)
            .AddAll<CommonAnalyticEvents.DeviceParameters>(CommonAnalyticEvents.DeviceParameters.Instance)
            .AddAll<CommonAnalyticEvents.SessionParameters>(CommonAnalyticEvents.SessionParameters.Instance)
        );

        // session.end leaves out attribution and device and keeps three application keys. Through
        // the session group's All, it gets session id, start time and config version, but not end
        // time or duration.
        EventSchemas.Add(new EventSchema(CommonAnalyticEvents.Event_SessionEnd)
            .AddAll<CommonAnalyticEvents.RootParameters>(CommonAnalyticEvents.RootParameters.Instance)
            .AddAll<CommonAnalyticEvents.ClientParameters>(CommonAnalyticEvents.ClientParameters.Instance)
            .Add(CommonAnalyticEvents.Application, CommonAnalyticEvents.ApplicationParameters.AppId, CommonAnalyticEvents.ApplicationParameters.AppVersion, 
                    CommonAnalyticEvents.ApplicationParameters.ConfigVersion)
            .AddAll<CommonAnalyticEvents.SessionParameters>(CommonAnalyticEvents.SessionParameters.Instance)
        );

        // The performance events narrow session to id and start time and add all 26 performance
        // keys, for 6+2+2+3+26 = 39 keys.
        EventSchemas.Add(new EventSchema(CommonAnalyticEvents.Event_Performance)
            .AddAll<CommonAnalyticEvents.RootParameters>(CommonAnalyticEvents.RootParameters.Instance)
            .AddAll<CommonAnalyticEvents.ClientParameters>(CommonAnalyticEvents.ClientParameters.Instance)
            .Add(CommonAnalyticEvents.Session, 
                CommonAnalyticEvents.SessionParameters.SessionId, 
                CommonAnalyticEvents.SessionParameters.StartTime)
            .Add(CommonAnalyticEvents.Application, 
                CommonAnalyticEvents.ApplicationParameters.AppId, 
                CommonAnalyticEvents.ApplicationParameters.AppVersion, 
                CommonAnalyticEvents.ApplicationParameters.ConfigVersion)
            .AddAll<CommonAnalyticEvents.PerformanceParameters>(CommonAnalyticEvents.PerformanceParameters.Instance)
        );

        // Built separately from the identical performance schema, so editing one event's layout
        // leaves the others unchanged.
        EventSchemas.Add(new EventSchema(CommonAnalyticEvents.Event_Performance_Startup)
            .AddAll<CommonAnalyticEvents.RootParameters>(CommonAnalyticEvents.RootParameters.Instance)
            .AddAll<CommonAnalyticEvents.ClientParameters>(CommonAnalyticEvents.ClientParameters.Instance)
            .Add(CommonAnalyticEvents.Session, 
                CommonAnalyticEvents.SessionParameters.SessionId, 
                CommonAnalyticEvents.SessionParameters.StartTime)
            .Add(CommonAnalyticEvents.Application, 
                CommonAnalyticEvents.ApplicationParameters.AppId, 
                CommonAnalyticEvents.ApplicationParameters.AppVersion, 
                CommonAnalyticEvents.ApplicationParameters.ConfigVersion)
            .AddAll<CommonAnalyticEvents.PerformanceParameters>(CommonAnalyticEvents.PerformanceParameters.Instance)
        );

        EventSchemas.Add(new EventSchema(CommonAnalyticEvents.Event_Performance_FPS_Buckets)
            .AddAll<CommonAnalyticEvents.RootParameters>(CommonAnalyticEvents.RootParameters.Instance)
            .AddAll<CommonAnalyticEvents.ClientParameters>(CommonAnalyticEvents.ClientParameters.Instance)
            .Add(CommonAnalyticEvents.Session, 
                CommonAnalyticEvents.SessionParameters.SessionId, 
                CommonAnalyticEvents.SessionParameters.StartTime)
            .Add(CommonAnalyticEvents.Application, 
                CommonAnalyticEvents.ApplicationParameters.AppId, 
                CommonAnalyticEvents.ApplicationParameters.AppVersion, 
                CommonAnalyticEvents.ApplicationParameters.ConfigVersion)
            .AddAll<CommonAnalyticEvents.PerformanceParameters>(CommonAnalyticEvents.PerformanceParameters.Instance)
        );

        EventSchemas.Add(new EventSchema(CommonAnalyticEvents.Event_Performance_Loading)
            .AddAll<CommonAnalyticEvents.RootParameters>(CommonAnalyticEvents.RootParameters.Instance)
            .AddAll<CommonAnalyticEvents.ClientParameters>(CommonAnalyticEvents.ClientParameters.Instance)
            .Add(CommonAnalyticEvents.Session, 
                CommonAnalyticEvents.SessionParameters.SessionId, 
                CommonAnalyticEvents.SessionParameters.StartTime)
            .Add(CommonAnalyticEvents.Application, 
                CommonAnalyticEvents.ApplicationParameters.AppId, 
                CommonAnalyticEvents.ApplicationParameters.AppVersion, 
                CommonAnalyticEvents.ApplicationParameters.ConfigVersion)
            .AddAll<CommonAnalyticEvents.PerformanceParameters>(CommonAnalyticEvents.PerformanceParameters.Instance)
        );
    }    

    /// <summary>
    /// Both overrides return the strings every key constant is built from, as "root" + ":" in
    /// "root:event_id".
    /// </summary>
    protected override string GetRootIdentifier()
    {
        return CommonAnalyticEvents.Root;
    }

    protected override string GetSeparatorIdentifier()
    {
        return CommonAnalyticEvents.Separator;
    }
}
