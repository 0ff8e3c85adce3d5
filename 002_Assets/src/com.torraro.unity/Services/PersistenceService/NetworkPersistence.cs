using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.rpc;
using System;
using System.Collections.Generic;

public interface IEnvLogins
{
    LoginStartMode StartMode { get; set; }
    LoginConfig DefaultLogin { get; }
    /// <summary>
    /// Logins keyed by string. DefaultLogin is a separate property, not an entry in this
    /// dictionary.
    /// </summary>
    Dictionary<string, LoginConfig> EnvironmentLogins { get; }
}

public interface IPersistedNetworkRequest : IAuditCommand
{
    void SetCurrentConfig();
    void PopulateHeader(RequestHeader header);
    NetworkRequestSupercedability IsSupercededBy(IPersistedNetworkRequest subsequent);
    Type GetPersistedType();
    /// <summary>
    /// Save produces a BaseCommsPersistence and Load consumes one. Check IsValid after Load before
    /// using the request.
    /// </summary>
    BaseCommsPersistence Save();
    void Load(BaseCommsPersistence item);
    string GameConfigVersion { get; }
    string LangConfigVersion { get; }

    bool ShouldWaitForDispatch();
    void MarkDispatched();

    bool DoesSendProfile();

    /// <summary>
    /// After Load is called you can check if the data is garbage or not
    /// </summary>
    /// <returns>True if the data is parsed, usable, and loaded correctly </returns>
    bool IsValid();
}
