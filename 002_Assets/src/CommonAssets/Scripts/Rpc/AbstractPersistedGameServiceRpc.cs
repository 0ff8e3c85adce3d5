/*
 * Base for RPC commands that can be saved and reloaded while they are pending. SetCurrentConfig
 * captures the config versions, analytics data and client UTC time once. PopulateHeader copies
 * them into the request header, and Save and Load carry them alongside the subclass's own fields
 * from SaveImpl and the typed Load. Supersession, profile sending and the persisted shape are left
 * to each subclass.
 */
using pelvotro.pangolin.commands;
using System;

public abstract class AbstractPersistedGameServiceRpc<ReqType, RespType, PersistedType> : AbstractGameServiceRpc<ReqType, RespType>, IPersistedNetworkRequest
    where ReqType : valvivex.ProtoItem, new()
    where RespType : valvivex.ProtoItem
    where PersistedType : BaseCommsPersistence
{
    public string GameConfigVersion { get; private set; }
    public string LangConfigVersion { get; private set; }
    private pelvotro.pangolin.model.AnalyticsDataTO analyticsData;

    private long clientUtcTimeMs;

    protected AbstractPersistedGameServiceRpc() { }

    /// <summary>
    /// The values are captured once. PopulateHeader and Save reuse these snapshots rather than
    /// reading the handlers or the clock again.
    /// </summary>
    public void SetCurrentConfig()
    {
        GameConfigVersion = GameConfigHandler.Instance.Data.GetVersion();
        LangConfigVersion = LangConfigHandler.Instance.Data.GetVersion();
        analyticsData = GameService.CreateAnalyticsData();
        clientUtcTimeMs = DateUtils.DateTimeToUnixMs(DateTime.UtcNow);
    }


    public void PopulateHeader(RequestHeader header)
    {
        header.gameConfigVersion = GameConfigVersion;
        header.langConfigVersion = LangConfigVersion;
        header.analyticsData = analyticsData;
        header.clientUtcTimeMs = clientUtcTimeMs;
    }

    public abstract NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent);
    protected abstract void Load(PersistedType item);
    public abstract PersistedType SaveImpl();
    public abstract bool DoesSendProfile();

    public Type GetPersistedType()
    {
        return typeof(PersistedType);
    }

    public void Load(BaseCommsPersistence item)
    {
        // An empty or missing saved version falls back to the config version loaded right now.
        if (!String.IsNullOrEmpty(item.gameConfigVersion))
        {
            GameConfigVersion = item.gameConfigVersion;
        }
        else
        {
            GameConfigVersion = GameConfigHandler.Instance.Data.GetVersion();
        }
        
        if (!String.IsNullOrEmpty(item.langConfigVersion))
        {
            LangConfigVersion = item.langConfigVersion;
        }
        else
        {
            LangConfigVersion = LangConfigHandler.Instance.Data.GetVersion();
        }

        analyticsData = item.analyticsData;
        clientUtcTimeMs = item.clientUtcTimeMs;

        // The cast throws if item is not a PersistedType; GetPersistedType reports which type is
        // expected.
        Load((PersistedType) item);
    }

    public BaseCommsPersistence Save()
    {
        // SaveImpl supplies the subclass fields, and the shared header values are then written
        // over whatever SaveImpl left in them.
        PersistedType result = SaveImpl();
        result.gameConfigVersion = GameConfigVersion;
        result.langConfigVersion = LangConfigVersion;
        result.analyticsData = analyticsData;
        result.clientUtcTimeMs = clientUtcTimeMs;

        return result;
    }

    public virtual bool ShouldWaitForDispatch() {
		return false;
	}

	public virtual bool IsValid() {
		return true;
	}

	public virtual void MarkDispatched() {
		// Only commands whose DoesSendProfile returns true update the network's last profile send
		// time.
		if (DoesSendProfile ()) {
			App.Instance.Network.MarkLastProfileSendTime ();
		}
	}
}
