using System;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.model;
using pelvotro.rpc;
using UnityEngine;

/// <summary>
/// The game's own rpc service ("gameservice"): commands travel in batches, each with a RequestHeader naming the
/// config versions the client ran them on. Its batches carry no header of their own (an empty message).
/// </summary>
public class GameService : AbstractRpcService<ResponseHeader, ResponseHeader, RequestHeader, ResponseHeader>
{
    private static readonly string sessionId = Guid.NewGuid().ToString();
    private static readonly long sessionStartTime = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);

    public override string ServiceName
    {
        get { return "gameservice"; }
    }

    /// <summary>What the client tells the server about itself with every command.</summary>
    public static AnalyticsDataTO CreateAnalyticsData()
    {
        return new AnalyticsDataTO()
        {
            app = new AnalyticsAppDataTO() { version = Application.version, id = Application.identifier, platform = Platform.UNITY },
            session = new AnalyticsSessionDataTO() { id = sessionId, startTime = sessionStartTime },
        };
    }

    protected override void PopulateBatchRequestHeader(ResponseHeader header)
    {
    }

    protected override bool ReceivedBatchResponseHeader(ResponseHeader header)
    {
        return true;
    }

    protected override bool ReceivedResponseHeader(ResponseHeader header)
    {
        return true;
    }

    // A persisted command names the versions it was made on; any other is run on the current ones.
    protected override void PopulatePostRequestHeader(RequestHeader header, IAuditCommand cmd)
    {
        IPersistedNetworkRequest persisted = cmd as IPersistedNetworkRequest;
        if (persisted != null)
        {
            persisted.PopulateHeader(header);
            return;
        }

        header.gameConfigVersion = GameConfigHandler.Instance.Data.GetVersion();
        header.langConfigVersion = LangConfigHandler.Instance.Data.GetVersion();
        header.analyticsData = CreateAnalyticsData();
        header.clientUtcTimeMs = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
    }
}
