using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using pangolin;
using pelvotro.eventbus;
using pelvotro.network;
using pelvotro.pangolin;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using pelvotro.rpc;
using pelvotro.rpc.userservice;
using TorviNex.NetLib.Utils;
using UnityEngine;

/// <summary>
/// The game's network (App.Network): logs in, keeps the connection up, syncs the player once per login and sends
/// the game's commands in order. Commands queued while offline wait (persisted ones on the device too) and go out
/// once the client is online and synced; the state is announced on the bus (NetworkStateChange).
/// </summary>
public class NetworkManager
{
    public enum NetworkState
    {
        Connected,
        Disconnected,
        Connecting
    }

    private const string LOG_CH = "comms";
    private const string CINTA_KEY = "CINTA";

    public PangolinComms ConnectionProvider { get; private set; }
    public PangolinComms Comms { get { return ConnectionProvider; } }
    public NetworkState State { get; private set; }
    public bool HaveDoneInitialSync { get; private set; }
    public bool AccountRecoveryInProgress { get; private set; }
    public bool IsForceFlushPending { get; private set; }
    public DateTime LastProfileSendTime { get; private set; }
    public LeagueRoomModel LeagueRoom { get; private set; }

    /// <summary>Commands waiting to be sent, oldest first.</summary>
    public List<IAuditCommand> NetworkRequests { get; private set; }

    /// <summary>Commands sent and not yet answered.</summary>
    public List<IAuditCommand> AwaitingResponses { get; private set; }

    public bool IsAwaitingResponses { get { return AwaitingResponses.Count > 0; } }

    public event Action<bool> OnBanInfo;
    public event Action<string> OnRecoverLogin;

    private readonly HashSet<IAuditCommand> sendNow = new HashSet<IAuditCommand>();
    private IPangolinCoroutineRunner runner;
    private EventBus bus;
    private LoginStartMode startMode;
    private bool syncing;
    private bool tornDown;
    private float lastLoginAttempt;

    private static string PersistedRequestsPath
    {
        get { return Application.persistentDataPath + "/network_requests.bin"; }
    }

    public NetworkManager()
    {
        State = NetworkState.Disconnected;
        NetworkRequests = new List<IAuditCommand>();
        AwaitingResponses = new List<IAuditCommand>();
        LastProfileSendTime = DateTime.MinValue;
    }

    public void Init(IPangolinCoroutineRunner runner, EventBus bus, LoginStartMode startMode)
    {
        this.runner = runner;
        this.bus = bus;
        this.startMode = startMode;
        LeagueRoom = new LeagueRoomModel();
        LoadPersistedRequests();

        ConnectionProvider = new PangolinComms();
        Login(startMode);
        runner.StartProfiledCoroutine("NetworkManager", NetworkTask());
    }

    public void Teardown(EventBus bus)
    {
        tornDown = true;
        SavePersistedRequests();
        if (ConnectionProvider != null && ConnectionProvider.Services)
        {
            ConnectionProvider.Services.Disconnect(0f);
            UnityEngine.Object.Destroy(ConnectionProvider.Services.gameObject);
        }
    }

    /// <summary>Starts a login now if there is no connection, and waits (yield it) until connected or the time is up.</summary>
    public CustomYieldInstruction TryConnectNow(float timeoutSeconds)
    {
        if (State == NetworkState.Disconnected && !tornDown)
        {
            Login(LoginStartMode.Online);
            UpdateState();
        }
        return new TryConnectYieldInstruction(this, timeoutSeconds, timeoutSeconds);
    }

    /// <summary>Queues a command; it is sent once online and synced, at once when flushImmediately, else with the next batch.</summary>
    public void EnqueueRequest(IAuditCommand cmd, bool flushImmediately)
    {
        IPersistedNetworkRequest persisted = cmd as IPersistedNetworkRequest;
        if (persisted != null)
        {
            var attached = cmd as IProfileAttachedCommand;
            if (attached != null && App.HasProfile)
                attached.SetProfile(App.Instance.Profile.PopulateToTO());
            persisted.SetCurrentConfig();

            for (int i = NetworkRequests.Count - 1; i >= 0; i--)
            {
                IPersistedNetworkRequest earlier = NetworkRequests[i] as IPersistedNetworkRequest;
                if (earlier == null)
                    continue;
                NetworkRequestSupercedability supercedability = earlier.IsSupercededBy(persisted);
                if (supercedability == NetworkRequestSupercedability.NewerShouldBeDiscarded)
                {
                    Logger.InfoCh(LOG_CH, "Discarding", cmd, "as", earlier, "stands for it");
                    return;
                }
                if (supercedability == NetworkRequestSupercedability.CannotGoFurtherBack)
                    break;
                if (supercedability == NetworkRequestSupercedability.Supercedes)
                {
                    Logger.InfoCh(LOG_CH, "Dropping", earlier, "superseded by", cmd);
                    NetworkRequests.RemoveAt(i);
                }
            }
        }

        NetworkRequests.Add(cmd);
        if (flushImmediately)
            sendNow.Add(cmd);
        if (persisted != null)
            SavePersistedRequests();
        SendPending();
    }

    /// <summary>Sends every queued command, persisted ones that would wait for their time included, as soon as online.</summary>
    public void ForceFlushAllPending()
    {
        IsForceFlushPending = NetworkRequests.Count > 0;
        SendPending();
    }

    /// <summary>Sends a command now and waits (run it as a coroutine) for its answer, cancelling it after timeoutMs.</summary>
    public IEnumerator RunCommand(IAuditCommand cmd, int timeoutMs, string logCh)
    {
        Logger.InfoCh(logCh, "RunCommand starting", cmd);
        EnqueueRequest(cmd, true);
        ForceFlushAllPending();
        DateTime timeoutAt = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (cmd.CallStatus == null || cmd.CallStatus.Status == NetworkCallStatus.Invalid || cmd.CallStatus.Status == NetworkCallStatus.New)
        {
            if (DateTime.UtcNow >= timeoutAt)
            {
                Logger.InfoCh(logCh, "RunCommand timed out", cmd);
                NetworkRequests.Remove(cmd);
                if (cmd.CallStatus != null)
                    cmd.CallStatus.Cancel();
                yield break;
            }
            yield return null;
        }
        Logger.InfoCh(logCh, "RunCommand finished", cmd, cmd.CallStatus.Status);
    }

    /// <summary>Asks the server whether an event that must go online to start may start; the answer is null when there is none.</summary>
    public IEnumerator RequestEventStart(string eventId, Action<StartEventResp> onResponse)
    {
        bool answered = false;
        var cmd = new StartEventCommand(eventId, response => { answered = true; onResponse(response); });
        yield return RunCommand(cmd, GameConfigHandler.Instance.Data.NetworkConfig.responseTimeout, LOG_CH);
        if (!answered)
            onResponse(null);
    }

    public void NotifyEventMissionStart(string eventId, string missionId)
    {
        EnqueueRequest(new StartEventMissionRpcCommand(eventId, missionId), false);
    }

    public void NotifyEventMissionCompleted(string eventId, string missionId)
    {
        EnqueueRequest(new CompleteEventMissionRpcCommand(eventId, missionId), false);
    }

    public void MarkLastProfileSendTime()
    {
        LastProfileSendTime = DateTime.UtcNow;
    }

    /// <summary>Asks the server for the player's current league room; offline, the room model is told there is no news.</summary>
    public void RefreshLeaderboardData()
    {
        if (State != NetworkState.Connected || !App.HasProfile)
        {
            LeagueRoom.SetLeagueRoom(null);
            return;
        }

        var tier = GameConfigHandler.Instance.GetLeagueRoom(App.Instance.Profile);
        EnqueueRequest(new UpdateLeagueRoomCommand(LeagueRoom, tier != null ? tier.id : string.Empty, App.Instance.Profile.PopulateToTO()), true);
    }

    /// <summary>
    /// Recovers the account a recovery code names onto this device: the server gives its cinta, and the device logs
    /// in again as that account (OnRecoverLogin tells the cinta, null when the code was not accepted).
    /// </summary>
    public IEnumerator RecoverAccount(string recoveryCode)
    {
        AccountRecoveryInProgress = true;
        if (!Comms.Services.Connected)
            yield return TryConnectNow(5f);

        var cmd = new RecoverLoginCommand(recoveryCode);
        if (Comms.Services.Connected)
            yield return Comms.UserService.ExecuteCoroutine(cmd);

        string cinta = cmd.RecoveredCinta;
        Logger.InfoCh(LOG_CH, "Account recovery", string.IsNullOrEmpty(cinta) ? "refused" : "accepted");
        if (OnRecoverLogin != null)
            OnRecoverLogin(cinta);

        if (!string.IsNullOrEmpty(cinta))
        {
            EnvironmentPrefs.SetString(CINTA_KEY, cinta);
            EnvironmentPrefs.Save();
            NetworkRequests.Clear();
            AwaitingResponses.Clear();
            SavePersistedRequests();
            HaveDoneInitialSync = false;
            Comms.Services.Disconnect(0f);
            Comms.Services.Authentication = null;
            Login(LoginStartMode.Online);
            while (!HaveDoneInitialSync && !tornDown)
                yield return null;
        }

        AccountRecoveryInProgress = false;
    }

    private void Login(LoginStartMode mode)
    {
        lastLoginAttempt = Time.realtimeSinceStartup;
        ConnectionProvider.StartLogin((LoginPrefs.StartMode)mode, new AuthProvider[0]);
    }

    private IEnumerator NetworkTask()
    {
        while (!tornDown)
        {
            UpdateState();

            if (State == NetworkState.Connected && !HaveDoneInitialSync && !syncing)
                runner.StartProfiledCoroutine("InitialSync", InitialSync());

            if (State == NetworkState.Disconnected && (startMode == LoginStartMode.Online || startMode == LoginStartMode.DevLogin) &&
                Time.realtimeSinceStartup - lastLoginAttempt > GameConfigHandler.Instance.Data.NetworkConfig.reconnectAttemptInterval / 1000f)
            {
                Login(LoginStartMode.Online);
            }

            CheckAwaitingResponses();
            SendPending();
            yield return null;
        }
    }

    private void UpdateState()
    {
        NetworkState now = Comms.IsOnline ? NetworkState.Connected :
            Comms.LoginInProgress || Comms.Services.HasConnection ? NetworkState.Connecting : NetworkState.Disconnected;
        if (now == State)
            return;

        NetworkState previous = State;
        State = now;
        if (now != NetworkState.Connected)
            HaveDoneInitialSync = false;
        Logger.InfoCh(LOG_CH, "Network state", previous, "->", now);
        bus.Fire(new NetworkStateChange() { networkManager = this, previousState = previous, newState = now });
    }

    private IEnumerator InitialSync()
    {
        syncing = true;
        bool done = false;
        var sync = new SyncCommand(EnvironmentPrefs.GetString(CINTA_KEY, string.Empty), Comms.AppVersion, HandleSync, error =>
        {
            Logger.WarnCh(LOG_CH, "Sync refused", error.code, error.message);
            if (error.code == (int)ReqRepStatus.FORBIDDEN && OnBanInfo != null)
                OnBanInfo(true);
            done = true;
            Comms.Services.Disconnect(0f);
        });
        Comms.GameService.Execute(sync);
        while (!done && !HaveDoneInitialSync && sync.CallStatus != null && sync.CallStatus.Status == NetworkCallStatus.New)
            yield return null;
        syncing = false;
    }

    private void HandleSync(SyncResp response)
    {
        Logger.InfoCh(LOG_CH, "Synced", Comms.Services.Authentication);
        if (OnBanInfo != null)
            OnBanInfo(false);

        // A player the server does not know yet starts from the profile this device has, and so does one whose newer
        // profile (changed while offline) still waits in the queue; either way the profile is the identity this login has.
        UserProfileTO profile = response.userProfile;
        bool upload = (profile == null || NetworkRequests.Exists(cmd => cmd is IPersistedNetworkRequest && ((IPersistedNetworkRequest)cmd).DoesSendProfile())) && App.HasProfile;
        if (upload)
            profile = App.Instance.Profile.PopulateToTO();
        if (profile != null)
            profile.ServerClide = Comms.Services.Authentication.Clide;
        bus.Fire(new UserProfileReceived() { profileTo = profile });
        if (App.HasProfile)
        {
            // The alliance the player is in and the one they asked to join, as the server holds them.
            App.Instance.Profile.EventBus.Fire(new GotMyAlliance() { alliance = AllianceFrom(response.alliance) });
            App.Instance.Profile.EventBus.Fire(new GotRequestedAlliance() { alliance = AllianceFrom(response.requestedAlliance) });
        }

        // The room the sync brings, or, without one, the room kept ranked again with the player's entry under the identity this login gave.
        LeagueRoom.SetLeagueRoom(response.leagueRoom);
        if (response.rewards != null && response.rewards.Length > 0 && App.HasProfile)
            App.Instance.Profile.EventBus.Fire(new ServerRewardClaimStartEvent() { Rewards = response.rewards, UserInitiated = false });

        HaveDoneInitialSync = true;
        // The configs the CMS has newer are fetched now; App applies them at the next visit to the main menu.
        runner.StartProfiledCoroutine("UpdateConfigs", Comms.CMSService.UpdateConfigs(App.Instance.PendingConfigLoaders, GameConfigHandler.Instance, LangConfigHandler.Instance));
        if (upload)
            EnqueueRequest(new UpdateProfileAuditCommand(), true);
    }

    private static Alliance AllianceFrom(pelvotro.alliances.model.AllianceTO to)
    {
        if (to == null)
            return null;
        var alliance = new Alliance();
        alliance.PopulateFromTO(to);
        return alliance;
    }

    // Hands queued commands to the game service, in order, while online and synced; one to send now takes those before it along.
    private void SendPending()
    {
        if (tornDown || State != NetworkState.Connected || !HaveDoneInitialSync)
            return;

        bool flush = false;
        while (NetworkRequests.Count > 0)
        {
            IAuditCommand cmd = NetworkRequests[0];
            IPersistedNetworkRequest persisted = cmd as IPersistedNetworkRequest;
            if (persisted != null && !IsForceFlushPending && !NetworkRequests.Exists(sendNow.Contains) && persisted.ShouldWaitForDispatch())
                break;

            NetworkRequests.RemoveAt(0);
            flush |= sendNow.Remove(cmd) || IsForceFlushPending;

            IRpcCommand rpc = cmd as IRpcCommand;
            if (rpc != null)
            {
                rpc.CallStatus = null;
                AwaitingResponses.Add(cmd);
                Comms.GameService.Execute(rpc);
            }
            else
            {
                Comms.GameService.Queue(cmd);
            }
        }

        if (flush)
            Comms.GameService.Flush();
        if (NetworkRequests.Count == 0)
            IsForceFlushPending = false;
    }

    // Answered commands are done (persisted ones are dropped from the device); failed persisted ones go back in the queue.
    private void CheckAwaitingResponses()
    {
        bool changed = false;
        for (int i = AwaitingResponses.Count - 1; i >= 0; i--)
        {
            IAuditCommand cmd = AwaitingResponses[i];
            NetworkCallStatus status = cmd.CallStatus != null ? cmd.CallStatus.Status : NetworkCallStatus.Failed;
            if (status == NetworkCallStatus.New || status == NetworkCallStatus.Invalid)
                continue;

            AwaitingResponses.RemoveAt(i);
            IPersistedNetworkRequest persisted = cmd as IPersistedNetworkRequest;
            if (persisted == null)
                continue;

            changed = true;
            if (status == NetworkCallStatus.DATA_RECEIVED)
            {
                persisted.MarkDispatched();
            }
            else if (status == NetworkCallStatus.Failed)
            {
                Logger.WarnCh(LOG_CH, "Sending", cmd, "failed, it waits for the next connection");
                NetworkRequests.Insert(0, cmd);
            }
        }

        if (changed)
            SavePersistedRequests();
    }

    // The persisted commands not yet answered, in order: the command's type, then its saved data.
    private void SavePersistedRequests()
    {
        var persisted = new List<IPersistedNetworkRequest>();
        foreach (IAuditCommand cmd in AwaitingResponses)
            if (cmd is IPersistedNetworkRequest)
                persisted.Add((IPersistedNetworkRequest)cmd);
        foreach (IAuditCommand cmd in NetworkRequests)
            if (cmd is IPersistedNetworkRequest)
                persisted.Add((IPersistedNetworkRequest)cmd);

        try
        {
            using (var writer = new BinaryWriter(File.Create(PersistedRequestsPath)))
            {
                writer.Write(persisted.Count);
                foreach (IPersistedNetworkRequest request in persisted)
                {
                    byte[] bytes = request.Save().ToBytes();
                    writer.Write(request.GetType().AssemblyQualifiedName);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
            }
        }
        catch (Exception e)
        {
            Logger.WarnCh(LOG_CH, "Could not save the queued requests", e.Message);
        }
    }

    private void LoadPersistedRequests()
    {
        if (!File.Exists(PersistedRequestsPath))
            return;

        try
        {
            using (var reader = new BinaryReader(File.OpenRead(PersistedRequestsPath)))
            {
                for (int count = reader.ReadInt32(); count > 0; count--)
                {
                    Type type = Type.GetType(reader.ReadString());
                    byte[] bytes = reader.ReadBytes(reader.ReadInt32());
                    if (type == null)
                        continue;

                    var request = (IPersistedNetworkRequest)Activator.CreateInstance(type);
                    request.Load((BaseCommsPersistence)valvivex.ProtoItem.FromBytes(bytes, request.GetPersistedType()));
                    if (request.IsValid())
                        NetworkRequests.Add(request);
                    else
                        Logger.WarnCh(LOG_CH, "Dropping an unusable queued request", request);
                }
            }
            Logger.InfoCh(LOG_CH, NetworkRequests.Count, "queued requests loaded");
        }
        catch (Exception e)
        {
            Logger.WarnCh(LOG_CH, "Could not load the queued requests", e.Message);
        }
    }
}
