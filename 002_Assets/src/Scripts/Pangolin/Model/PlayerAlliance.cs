/*
 * Tracks the local player's alliance state and runs every alliance server operation as a
 * coroutine. Each operation first waits on a connection attempt and then executes an alliance
 * command; its success callback updates local state, the cache, analytics and the event bus.
 * Alliances are cached twice: in the in-memory allianceCache dictionary, and as serialized
 * AllianceTO files under the temporary cache path. The write time of each file decides when the
 * alliance is refetched (allianceCacheMinimumRefresh) and when the file is deleted
 * (allianceCacheMaximumAge). MyAlliance and RequestedAlliance are set both directly by command
 * callbacks and by event-bus handlers, which the constructor registers and Dispose removes.
 */
using pelvotro.alliances;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;
using pelvotro.alliances.rpc;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.alliances;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.rpc;
using valvivex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace pelvotro.pangolin.model
{
    /// <summary>
    /// Profile component holding alliance state for one PlayerProfile. Server operations depend on
    /// coroutineRunner, which is only assigned if App.Instance exists when the constructor runs.
    /// </summary>
    public class PlayerAlliance : IProfileComponent, IDisposable
    {
        /// <summary>
        /// Owning profile; supplies the event bus, identity, stats, resources and shop used
        /// throughout.
        /// </summary>
        private PlayerProfile profile;
        /// <summary>
        /// Runs every Start* coroutine; left unassigned when App.Instance was null at construction.
        /// </summary>
        private readonly IPangolinCoroutineRunner coroutineRunner;

        /// <summary>
        /// In-memory alliance cache keyed by alliance Id. Filled from disk, fetches and
        /// GetAllianceResult events; CleanCache does not clear it.
        /// </summary>
        public readonly Dictionary<string, Alliance> allianceCache = new Dictionary<string, Alliance>();
        public readonly Dictionary<string, AllianceMember[]> allianceMembersCache = new Dictionary<string, AllianceMember[]>();

        /// <summary>
        /// Registers the seven event handlers that keep MyAlliance, RequestedAlliance and
        /// allianceCache in step with events fired here or elsewhere. It then removes stale cache
        /// files.
        /// </summary>
        public PlayerAlliance(PlayerProfile profile)
        {
            this.profile = profile;
            if (App.Instance != null)
            {
                this.coroutineRunner = App.Instance.CoroutineRunner;
            }

            profile.EventBus.AddListener<AllianceCreated>(HandleAllianceCreated);
            profile.EventBus.AddListener<GetAllianceResult>(HandleGotAlliance);
            profile.EventBus.AddListener<GotMyAlliance>(HandleGotMyAlliance);
            profile.EventBus.AddListener<GotRequestedAlliance>(HandleGotRequestedAlliance);
            profile.EventBus.AddListener<AllianceJoined>(HandleAllianceJoined);
            profile.EventBus.AddListener<AllianceRequestedJoin>(HandleAllianceJoinRequested);
            profile.EventBus.AddListener<GameStateChange>(HandleGameStateChange);
            CleanCache();
        }

        /// <summary>
        /// Alliance the player belongs to, or null. Join requests and leaving set it to null;
        /// creating, joining or updating an alliance replaces it.
        /// </summary>
        public Alliance MyAlliance { get; private set; }

        /// <summary>
        /// Alliance with a pending join request from this player. Joining, or a
        /// GotRequestedAlliance event with a null alliance, sets it to null.
        /// </summary>
        public Alliance RequestedAlliance { get; private set; }

        /// <summary>
        /// Static and independent of any instance. Maps each alliance request type to its RpcType
        /// value in the shared registry, so it must run before those requests are sent.
        /// </summary>
        public static void SetupAllianceRegistry()
        {
            AllianceRpcTypeRegistry.Register<CreateAllianceRequest>((Enum)RpcType.CreateAlliance);
            AllianceRpcTypeRegistry.Register<GetAllianceRequest>((Enum)RpcType.GetAlliance);
            AllianceRpcTypeRegistry.Register<GetAllianceMembersRequest>((Enum)RpcType.GetAllianceMembers);
            AllianceRpcTypeRegistry.Register<JoinAllianceRequest>((Enum)RpcType.JoinAllianceRequest);
            AllianceRpcTypeRegistry.Register<LeaveAllianceRequest>((Enum)RpcType.LeaveAlliance);
            AllianceRpcTypeRegistry.Register<GetAllianceMembershipRequestsRequest>((Enum)RpcType.GetAllianceMembership);
            AllianceRpcTypeRegistry.Register<SearchAlliancesRequest>((Enum)RpcType.SearchAlliances);
            AllianceRpcTypeRegistry.Register<CancelJoinAllianceRequest>((Enum)RpcType.CancelJoinAllianceRequest);
            AllianceRpcTypeRegistry.Register<AcceptJoinAllianceRequest>((Enum)RpcType.AcceptJoinAllianceRequest);
            AllianceRpcTypeRegistry.Register<RejectJoinAllianceRequest>((Enum)RpcType.RejectJoinAllianceRequest);
            AllianceRpcTypeRegistry.Register<GetAllianceRecommendationsRequest>((Enum)RpcType.GetAllianceRecommendations);
            AllianceRpcTypeRegistry.Register<GetAllianceMembershipRequestsRequest>((Enum)RpcType.GetAllianceMembershipRequests);
            AllianceRpcTypeRegistry.Register<UpdateAllianceNameRequest>((Enum)RpcType.UpdateAllianceName);
            AllianceRpcTypeRegistry.Register<UpdateAllianceDescriptionRequest>((Enum)RpcType.UpdateAllianceDescription);
            AllianceRpcTypeRegistry.Register<UpdateAllianceCustomDataRequest>((Enum)RpcType.UpdateAllianceCustomData);
            AllianceRpcTypeRegistry.Register<KickAllianceMemberRequest>((Enum)RpcType.KickAllianceMember);
        }

        /// <summary>
        /// Removes exactly the listeners added in the constructor. Without this the event bus keeps
        /// calling into a disposed component.
        /// </summary>
        public void Dispose()
        {
            profile.EventBus.RemoveListener<GameStateChange>(HandleGameStateChange);
            profile.EventBus.RemoveListener<AllianceCreated>(HandleAllianceCreated);
            profile.EventBus.RemoveListener<GetAllianceResult>(HandleGotAlliance);
            profile.EventBus.RemoveListener<GotMyAlliance>(HandleGotMyAlliance);
            profile.EventBus.RemoveListener<GotRequestedAlliance>(HandleGotRequestedAlliance);
            profile.EventBus.RemoveListener<AllianceJoined>(HandleAllianceJoined);
            profile.EventBus.RemoveListener<AllianceRequestedJoin>(HandleAllianceJoinRequested);
        }

        /// <summary>
        /// Only the Terminated state triggers cleanup; every other state change is ignored.
        /// </summary>
        private void HandleGameStateChange(GameStateChange change)
        {
            if(change.newState == GameSessionModel.GameState.Terminated)
            {
                CleanCache();
            }
        }

        /// <summary>
        /// Deletes alliance cache files whose last write time is older than allianceCacheMaximumAge
        /// seconds. For example, with a maximum age of 86400, a file written 25 hours ago is
        /// removed and one written 23 hours ago is kept. Only the alliance directory is scanned,
        /// not the members directory, and in-memory entries stay in place.
        /// </summary>
        public void CleanCache()
        {
            // Creates the directory if it is missing, so GetFiles below never sees a missing path.
            string cacheLocation = GetAllianceCacheDirectory();

            foreach (var filename in Directory.GetFiles(cacheLocation))
            {
                DateTime cacheWriteTime = new FileInfo(filename).LastWriteTimeUtc;
                if (DateTime.UtcNow > cacheWriteTime.AddSeconds(GameConfigHandler.Instance.Data.AllianceConfig.allianceCacheMaximumAge))
                {
                    File.Delete(filename);
                }
            }
        }

        public void PopulateFromTO(UserProfileTO userProfile)
        {

        }

        public void PopulateToTO(UserProfileTO userProfile)
        {

        }

        /// <summary>
        /// The cache file name is the raw alliance Id inside the alliance cache directory, so one
        /// file exists per alliance and every write overwrites it.
        /// </summary>
        private static string GetAllianceCacheFilename(string allianceId)
        {
            var directory = GetAllianceCacheDirectory();
            var cacheFilename = Path.Combine(directory, allianceId);
            return cacheFilename;
        }

        /// <summary>
        /// Resolves "alliance" under Application.temporaryCachePath and creates it on demand. Every
        /// caller can therefore assume the directory exists.
        /// </summary>
        private static string GetAllianceCacheDirectory()
        {
            string cacheLocation = Path.Combine(Application.temporaryCachePath, "alliance");
            if (!Directory.Exists(cacheLocation))
            {
                Directory.CreateDirectory(cacheLocation);
            }
            return cacheLocation;
        }

        /// <summary>
        /// Same layout as the alliance cache, but in the separate "allianceMembers" directory.
        /// </summary>
        public string GetAllianceMembersCacheFilename(string allianceId)
        {
            var directory = GetAllianceMembersCacheDirectory();
            var cacheFilename = Path.Combine(directory, allianceId);
            return cacheFilename;
        }

        private static string GetAllianceMembersCacheDirectory()
        {
            string cacheLocation = Path.Combine(Application.temporaryCachePath, "allianceMembers");
            if (!Directory.Exists(cacheLocation))
            {
                Directory.CreateDirectory(cacheLocation);
            }
            return cacheLocation;
        }

        /// <summary>
        /// Does nothing, and calls neither callback, when MyAlliance is null. When the member list
        /// is empty it loads the members first, so the lookup can find the player's server entry.
        /// Otherwise it answers synchronously.
        /// </summary>
        public void StartGetMyAllianceMember(Action<AllianceMember> onSuccess, AllianceCommandErrorHandle onError)
        {
            if (MyAlliance != null)
            {
                if (MyAlliance.Members.Count == 0)
                {
                    StartGetAllianceMembers(MyAlliance, (IList<AllianceMember> members) =>
                    {
                        onSuccess(GetMyAllianceMember());
                    }, onError);
                }
                else
                {
                    onSuccess(GetMyAllianceMember());
                }
            }
        }

        /// <summary>
        /// Matches the player by comparing Clide with the profile's ServerClide. If no member
        /// matches, it returns a locally built member, which is not added to the Members list.
        /// </summary>
        private AllianceMember GetMyAllianceMember()
        {
            var myMember = MyAlliance.Members.Find(m => m.Clide == profile.ServerClide);
            if (myMember == null)
            {
                myMember = MakeMyAllianceMember();
            }
            return myMember;
        }

        /// <summary>
        /// Builds a member record from current profile data. Highscore and level come from global
        /// stats, and level is cast to int. AllianceId stays null while the player has no alliance.
        /// </summary>
        private AllianceMember MakeMyAllianceMember()
        {
            AllianceMember member = new AllianceMember()
            {
                AllianceId = MyAlliance != null ? MyAlliance.Id : null,
                Clide = profile.ServerClide,
                Name = profile.Name,
                CustomData = new PangolinAllianceMemberDataTO()
                {
                    avatar = profile.ProfileImage,
                    highscore = profile.Stats.Get(StatType.HighScore, StatScopeType.Global),
                    level = (int)profile.Stats.Get(StatType.Level, StatScopeType.Global)
                }
            };
            return member;
        }

        /// <summary>
        /// Stores fetched alliances in memory only. Because no file is written here,
        /// GetAllianceCacheDate treats these entries as expired and StartGetAlliance refreshes them
        /// on the next request.
        /// </summary>
        private void HandleGotAlliance(GetAllianceResult got)
        {
            if(got.alliance != null)
                allianceCache[got.alliance.Id] = got.alliance as Alliance;
        }

        private void HandleGotMyAlliance(GotMyAlliance got)
        {
            MyAlliance = got.alliance as Alliance;
        }

        private void HandleGotRequestedAlliance(GotRequestedAlliance got)
        {
            RequestedAlliance = got.alliance as Alliance;
        }

        /// <summary>
        /// Starts creation only if the profile can afford the configured cost. Otherwise, when the
        /// shop offers an item for the shortfall, it shows a purchase prompt that retries creation
        /// on confirmation. If the shop offers nothing, neither callback is ever called.
        /// </summary>
        public void StartCreateAlliance(AllianceDataTO info, AllianceType type, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            var cost = GameConfigHandler.Instance.Data.AllianceConfig.createAllianceCost;
            // Kept as a delegate so the same start logic can run now or after the purchase dialog
            // completes.
            Action attemptCreateAlliance = () =>
            {
                coroutineRunner.StartProfiledCoroutine("CreateAlliance", CreateAlliance(info, type, onSuccess, onError));
            };
            if (profile.Resources.CanAfford(cost))
            {
                attemptCreateAlliance();
            }
            else
            {
                var freebie = profile.Shop.GetFirstInsufficientFundsItem(cost.type, cost.amount);
                if (freebie != null)
                {
                    InsufficentFundsDialog.DoPromptPurchase(cost, attemptCreateAlliance, ()=>{});
                }
            }
            
        }

        /// <summary>
        /// Builds the new alliance with the device language and a leader member for the current
        /// player. The server-side command runs only after the connection attempt yields.
        /// </summary>
        private IEnumerator CreateAlliance(AllianceDataTO info, AllianceType type, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            Alliance alliance = new Alliance();
            alliance.Data = info;
            alliance.Type = type;
            alliance.Data.lang = DeviceSettings.Language;

            AllianceMember allianceMember = new AllianceMember();
            // Reads App.Instance.Profile into a local that shadows the profile field, so the
            // member data and the event bus in the callback come from the app's current profile.
            PlayerProfile profile = App.Instance.Profile;
            allianceMember.Clide = profile.ServerClide;
            allianceMember.Name = profile.Name;
            allianceMember.Role = AllianceRole.Leader;
            allianceMember.CustomData.avatar = profile.ProfileImage;

            // Waits on the connection attempt first. Because the command's coroutine is yielded,
            // this enumerator finishes only after the command does.
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(
                new CreateAllianceCommand(
                    alliance, 
                    allianceMember,
                    new AllianceMemberDataTO()
                    {
                        clide = profile.ServerClide,
                        name = profile.Name
                    }, () =>
                    {
                        // On success, MyAlliance is set and the alliance is written to both cache
                        // levels. The AllianceCreated event then reaches HandleAllianceCreated,
                        // which sets MyAlliance to the same object again. onSuccess runs last,
                        // after listeners have seen the event.
                        MyAlliance = alliance;
                        CacheAlliance(alliance);
                        PangolinAnalytics.TrackAllianceCreated(alliance);
                        PangolinAnalytics.TrackAllianceJoined(alliance);
                        PangolinAnalytics.TrackAllianceMemberRoleUpdate(alliance, AllianceRole.Leader.ToString());
                        profile.EventBus.Fire(new AllianceCreated()
                        {
                            alliance = alliance,
                            allianceMember = allianceMember
                        });

                        if (onSuccess != null)
                        {
                            onSuccess(alliance);
                        }
                    },
                    onError
                )
            );
        }

        /// <summary>
        /// Keeps MyAlliance in step when AllianceCreated is fired by code outside this class too.
        /// </summary>
        private void HandleAllianceCreated(AllianceCreated created)
        {
            MyAlliance = created.alliance as Alliance;
        }

        /// <summary>
        /// Fire-and-forget: the coroutine is not returned, so the caller learns the outcome only
        /// through the callbacks.
        /// </summary>
        public void StartUpdateAllianceName(string newAllianceName, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            coroutineRunner.StartProfiledCoroutine("UpdateAllianceName", UpdateAllianceName(newAllianceName, alliance, onSuccess, onError));
        }

        /// <summary>
        /// The local name changes only after the server accepts it, so a failure leaves the
        /// alliance object untouched. Success also makes the passed alliance MyAlliance, rewrites
        /// its cache file and fires AllianceUpdated.
        /// </summary>
        private IEnumerator UpdateAllianceName(string newAllianceName, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(
                new UpdateAllianceDataNameCommand(
                    newAllianceName,
                    alliance,
                    () =>
                    {
                        alliance.Data.name = newAllianceName;
                        MyAlliance = alliance;
                        CacheAlliance(alliance);
                        profile.EventBus.Fire(new AllianceUpdated()
                        {
                            alliance = alliance
                        });

                        if (onSuccess != null)
                        {
                            onSuccess(alliance);
                        }
                    },
                    onError));
        }

        public void StartUpdateAllianceDescription(string newAllianceDescription, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            coroutineRunner.StartProfiledCoroutine("UpdateAllianceDescription", UpdateAllianceDescription(newAllianceDescription, alliance, onSuccess, onError));
        }

        /// <summary>
        /// Same flow as the name update: the description is changed locally only on success, then
        /// the alliance becomes MyAlliance and is recached and announced.
        /// </summary>
        private IEnumerator UpdateAllianceDescription(string newAllianceDescription, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(
                new UpdateAllianceDataDescriptionCommand(
                    newAllianceDescription,
                    alliance,
                    () =>
                    {
                        alliance.Data.description = newAllianceDescription;
                        MyAlliance = alliance;
                        CacheAlliance(alliance);
                        profile.EventBus.Fire(new AllianceUpdated()
                        {
                            alliance = alliance
                        });

                        if (onSuccess != null)
                        {
                            onSuccess(alliance);
                        }
                    },
                    onError));
        }

        public void StartUpdateAllianceLogo(string newAllianceLogoId, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
                coroutineRunner.StartProfiledCoroutine("UpdateAllianceLogo", UpdateAllianceLogo(newAllianceLogoId, alliance, onSuccess, onError));
        }

        /// <summary>
        /// The local customData is replaced with a new object holding only the logo, so any other
        /// custom fields on the local copy are dropped once the command succeeds.
        /// </summary>
        private IEnumerator UpdateAllianceLogo(string newAllianceLogoId, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            var customData = new PangolinAllianceDataTO() { logo = newAllianceLogoId };
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(
                new UpdateAllianceCustomDataCommand(customData, alliance,
                    () =>
                    {
                        alliance.Data.customData = customData;
                        MyAlliance = alliance;
                        CacheAlliance(alliance);
                        profile.EventBus.Fire(new AllianceUpdated()
                        {
                            alliance = alliance
                        });

                        if (onSuccess != null)
                        {
                            onSuccess(alliance);
                        }
                    },
                    onError));
        }

        /// <summary>
        /// Returns null when no work is started. A cache hit calls onSuccess immediately from
        /// GetAllianceFromCache. If that entry is expired, a refresh follows and calls onSuccess a
        /// second time with updated data, so callers must accept two calls.
        /// </summary>
        public Coroutine StartGetAlliance(string allianceId, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            // The lookup itself may invoke onSuccess, before the expiry check below.
            var preexistingAlliance = GetAllianceFromCache(allianceId, onSuccess);
            if (preexistingAlliance != null && !IsAllianceCacheExpired(preexistingAlliance))
            {
                return null;
            }
            return FetchOrRefreshAlliance(allianceId, preexistingAlliance, onSuccess, onError);
        }

        /// <summary>
        /// A cached alliance is refreshed in place through RefreshAlliance, where errors are only
        /// logged and onError is never called. A missing alliance is fetched into a fresh object,
        /// and onError is passed through.
        /// </summary>
        private Coroutine FetchOrRefreshAlliance(string allianceId, Alliance alliance, Action<Alliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            if (alliance != null)
            {
                return RefreshAlliance(alliance, () =>
                    {
                        if (onSuccess != null)
                        {
                            onSuccess(alliance);
                        }
                    });
            }
            else
            {
                alliance = new Alliance();
                return coroutineRunner.StartProfiledCoroutine(
                    "GetAlliance",
                    FetchAlliance(
                        allianceId,
                        alliance, 
                        () =>
                        {
                            if (onSuccess != null)
                            {
                                onSuccess(alliance);
                            }
                        },
                        onError
                    )
                );
            }
        }

        /// <summary>
        /// Checks memory first, then the cache file; a file hit is parsed and also stored in
        /// memory. Returns null when neither source has the Id. Any hit invokes onSuccess
        /// synchronously.
        /// </summary>
        private Alliance GetAllianceFromCache(string allianceId, Action<Alliance> onSuccess)
        {
            Alliance alliance;
            if (allianceCache.TryGetValue(allianceId, out alliance))
            {
                if (onSuccess != null)
                {
                    onSuccess(alliance);
                }
            }
            else
            {
                string cacheFilename = GetAllianceCacheFilename(allianceId);
                if (File.Exists(cacheFilename))
                {
                    alliance = new Alliance();
                    byte[] buffer = File.ReadAllBytes(cacheFilename);
                    // Deserializes the bytes written by CacheAlliance; the file holds an
                    // AllianceTO encoded via ProtoItem.
                    AllianceTO to = ProtoItem.FromBytes<AllianceTO>(buffer, null);
                    alliance.PopulateFromTO(to);
                    allianceCache[allianceId] = alliance;
                    if (onSuccess != null)
                    {
                        onSuccess(alliance);
                    }
                }
            }
            return alliance;
        }

        /// <summary>
        /// GetAllianceCommand fills targetAlliance in place. On success the alliance is cached,
        /// onSuccess runs, and GetAllianceResult is fired, in that order.
        /// </summary>
        private IEnumerator FetchAlliance(string allianceId, Alliance targetAlliance, System.Action onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new GetAllianceCommand(allianceId, targetAlliance, () =>
                {
                    CacheAlliance(targetAlliance);
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                    profile.EventBus.Fire(new GetAllianceResult() { alliance = targetAlliance });
                },
                onError));
        }

        /// <summary>
        /// Overwriting the file resets its last write time, which is the timestamp both expiry
        /// checks and CleanCache read. Every successful write therefore restarts the refresh
        /// window.
        /// </summary>
        private void CacheAlliance(Alliance alliance)
        {
            var cacheFilename = GetAllianceCacheFilename(alliance.Id);
            AllianceTO to = alliance.PopulateToTO();
            byte[] buffer = ((ProtoItem)to).ToBytes();
            File.WriteAllBytes(cacheFilename, buffer);
            allianceCache[alliance.Id] = alliance;
        }

        /// <summary>
        /// Returns DateTime.MinValue when no file exists, which makes IsAllianceCacheExpired return
        /// true for memory-only entries.
        /// </summary>
        private DateTime GetAllianceCacheDate(Alliance alliance)
        {
            var cacheFilename = GetAllianceCacheFilename(alliance.Id);
            var allianceCacheFile = new FileInfo(cacheFilename);
            if (allianceCacheFile.Exists)
            {
                return allianceCacheFile.LastWriteTimeUtc;
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Unlike the other Start* methods, it returns the coroutine so callers can yield on it.
        /// </summary>
        public Coroutine StartLeaveAlliance(Action onSuccess, AllianceCommandErrorHandle onError)
        {
            return coroutineRunner.StartProfiledCoroutine("LeaveAlliance", LeaveAlliance(onSuccess, onError));
        }

        /// <summary>
        /// Requires MyAlliance to be non-null, since GetMyAllianceMember reads its Members. Execute
        /// is not yielded here, so the coroutine can finish before the leave command completes.
        /// </summary>
        private IEnumerator LeaveAlliance(Action onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            App.Instance.Network.ConnectionProvider.GameService.Execute(new LeaveAllianceCommand(MyAlliance, GetMyAllianceMember(), () =>
            {
                // The event is built before MyAlliance is cleared, because it needs the alliance
                // and the member record. onSuccess runs before listeners receive AllianceLeft.
                AllianceLeft left = new AllianceLeft()
                {
                    alliance = MyAlliance,
                    allianceMember = GetMyAllianceMember()
                };
                PangolinAnalytics.TrackAllianceLeave(MyAlliance);
                MyAlliance = null;

                if (onSuccess != null)
                {
                    onSuccess();
                }

                profile.EventBus.Fire(left);
            }, onError));
        }

        /// <summary>
        /// Fetches only when the cache is expired or ignoreCache is true; otherwise it runs action
        /// synchronously and returns null. On failure the error is logged, and action is not
        /// called.
        /// </summary>
        public Coroutine RefreshAlliance(Alliance alliance, Action action, bool ignoreCache = false)
        {
            Coroutine ret = null;
            if(IsAllianceCacheExpired(alliance) || ignoreCache)
            {
                ret = coroutineRunner.StartProfiledCoroutine("FetchAlliance", FetchAlliance(alliance.Id, alliance, () =>
                {
                    CacheAlliance(alliance);
                    if (action != null)
                    {
                        action();
                    }
                }, (int code, string message) =>
                {
                    Logger.WarnCh("Alliance", "Error refreshing alliance code=", code, " message=", message);
                    // Returns true from the error handler after logging, so failures stop here and
                    // callers get no error callback.
                    return true;
                }));
            }
            else
            {
                if(action != null)
                {
                    action();
                }
            }
            return ret;
        }

        /// <summary>
        /// Example: allianceCacheMinimumRefresh 300 and a file written at 12:00:00 UTC give true
        /// from 12:05:00 onward. With no file the base is MinValue, so the result is always true.
        /// </summary>
        private bool IsAllianceCacheExpired(Alliance alliance)
        {
            DateTime cacheWriteTime = GetAllianceCacheDate(alliance);
            return DateTime.UtcNow > cacheWriteTime.AddSeconds(GameConfigHandler.Instance.Data.AllianceConfig.allianceCacheMinimumRefresh);
        }

        public Coroutine StartFindAlliances(string searchTermText, Action<Alliance[]> onSuccess, AllianceCommandErrorHandle onError)
        {
            return coroutineRunner.StartProfiledCoroutine("FindAlliances", FindAlliances(searchTermText, onSuccess, onError));
        }

        /// <summary>
        /// Results go straight to onSuccess; search hits are not added to either cache. The
        /// arguments 10 and 0 are passed to the command as they stand.
        /// </summary>
        IEnumerator FindAlliances(string searchTermText, Action<Alliance[]> onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new SearchAlliancesCommand<Alliance>(searchTermText, 10, 0, onSuccess, onError));
        }

        public Coroutine StartFindRecommendedAlliances(Action<Alliance[]> onSuccess, AllianceCommandErrorHandle onError)
        {
            return coroutineRunner.StartProfiledCoroutine("FindRecommendedAlliances", FindRecommendedAlliances(onSuccess, onError));
        }

        /// <summary>
        /// Same flow as search: recommendations are passed through to onSuccess without caching.
        /// </summary>
        IEnumerator FindRecommendedAlliances(Action<Alliance[]> onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new GetAllianceRecommendationsCommand<Alliance>(onSuccess, onError));
        }

        /// <summary>
        /// The member record is built when this is called, so it reflects profile stats at that
        /// moment.
        /// </summary>
        public Coroutine StartJoinAlliance(Alliance alliance, Action<JoinAllianceResult> onSuccess, AllianceCommandErrorHandle onError)
        {
            var allianceMember = MakeMyAllianceMember();
            return coroutineRunner.StartProfiledCoroutine("JoinAlliance", JoinAlliance(alliance, allianceMember, onSuccess, onError));
        }

        /// <summary>
        /// JOINED fires AllianceJoined, whose handler sets MyAlliance and clears RequestedAlliance.
        /// REQUESTED_TO_JOIN fires AllianceRequestedJoin, whose handler clears MyAlliance and sets
        /// RequestedAlliance. onSuccess is called only for these two results; every other result
        /// goes to onError.
        /// </summary>
        private IEnumerator JoinAlliance(Alliance alliance, AllianceMember allianceMember, Action<JoinAllianceResult> onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new JoinAllianceRequestCommand(alliance, allianceMember, (JoinAllianceResult result) =>
                {
                    if (result == JoinAllianceResult.JOINED || result == JoinAllianceResult.REQUESTED_TO_JOIN)
                    {
                        if (result == JoinAllianceResult.JOINED)
                        {
                            PangolinAnalytics.TrackAllianceJoined(alliance);
                            profile.EventBus.Fire(new AllianceJoined()
                            {
                                alliance = alliance
                            });
                        }
                        else if (result == JoinAllianceResult.REQUESTED_TO_JOIN)
                        {
                            PangolinAnalytics.TrackAllianceJoinRequested(alliance);
                            profile.EventBus.Fire(new AllianceRequestedJoin()
                            {
                                alliance = alliance
                            });
                        }

                        if (onSuccess != null)
                        {
                            onSuccess(result);
                        }
                    }
                    else if (result == JoinAllianceResult.FULL)
                    {
                        // The translation key is built from the lowercased result name, for
                        // example "alliance-join-failed-full", with a fallback message.
                        onError((int)RpcFailReason.ALLIANCE_FULL, Lang.Tran("alliance-join-failed-" + result.ToString().ToLower(), "Coudln't join alliance. Alliance is full"));
                    }
                    else
                    {
                        onError((int)RpcFailReason.ALLIANCE_JOIN_FAILED, Lang.Tran("alliance-join-failed-" + result.ToString().ToLower(), "Failed to join alliance"));
                    }
                },
                onError));
        }

        /// <summary>
        /// Refuses, logs and returns null without calling either callback when no join request is
        /// recorded or when the alliance Id differs from RequestedAlliance.Id.
        /// </summary>
        public Coroutine StartCancelAllianceRequest(Alliance alliance, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            if(RequestedAlliance == null)
            {
                Logger.ErrorCh("Alliance", (int)RpcFailReason.ALLIANCE_JOIN_CANCEL_FAILED, "Trying to cancel an alliance join request from an alliance but the RequestedAlliance is Null and can't compare.");
                return null;
            }

            if (alliance.Id != RequestedAlliance.Id)
            {
                Logger.ErrorCh("Alliance", (int)RpcFailReason.ALLIANCE_JOIN_CANCEL_FAILED, "Trying to cancel an alliance join request from an alliance that's not the one you requested to join.");
                return null;
            }

            return coroutineRunner.StartProfiledCoroutine("CancelJoinRequestAlliance", CancelAllianceJoinRequest(alliance, onSuccess, onError));
        }

        /// <summary>
        /// On success, GotRequestedAlliance is fired with a null alliance, so
        /// HandleGotRequestedAlliance clears RequestedAlliance. AllianceCancelledJoinRequest and
        /// onSuccess follow.
        /// </summary>
        private IEnumerator CancelAllianceJoinRequest(Alliance alliance, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new CancelJoinAllianceCommand(alliance, () =>
                {
                    PangolinAnalytics.TrackAllianceJoinRequestCancelled(alliance);
                    profile.EventBus.Fire(new GotRequestedAlliance()
                    {
                        alliance = null
                    });
                    profile.EventBus.Fire(new AllianceCancelledJoinRequest()
                    {
                        alliance = alliance
                    });

                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                onError));
        }

        /// <summary>
        /// Joining ends any pending request, so both fields move together.
        /// </summary>
        private void HandleAllianceJoined(AllianceJoined join)
        {
            MyAlliance = join.alliance as Alliance;
            RequestedAlliance = null;
        }

        /// <summary>
        /// A pending request means the player has no current alliance, so MyAlliance is cleared.
        /// </summary>
        private void HandleAllianceJoinRequested(AllianceRequestedJoin join)
        {
            MyAlliance = null;
            RequestedAlliance = join.alliance as Alliance;
        }

        public void StartGetAllianceMembers(Alliance alliance, Action<IList<AllianceMember>> onSuccess, AllianceCommandErrorHandle onError)
        {
            coroutineRunner.StartProfiledCoroutine("GetAllianceMembers", GetAllianceMembers(alliance, onSuccess, onError));
        }

        /// <summary>
        /// GetAllianceMembersCommand fills alliance.Members in place, which
        /// StartGetMyAllianceMember relies on. The callback receives a new list holding only the
        /// entries that are AllianceMember instances.
        /// </summary>
        IEnumerator GetAllianceMembers(Alliance alliance, Action<IList<AllianceMember>> onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new GetAllianceMembersCommand(alliance, () =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess(alliance.Members.OfType<AllianceMember>().ToList());
                    }
                },
                onError));
        }

        public void StartGetAllianceRequests(Alliance alliance, string pageToken, Action<IAlliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            coroutineRunner.StartProfiledCoroutine("GetAllianceRequests", GetAllianceRequests(alliance, pageToken, onSuccess, onError));
        }

        /// <summary>
        /// pageToken is passed unchanged; the callback receives whatever alliance object the
        /// command returns with the membership requests.
        /// </summary>
        IEnumerator GetAllianceRequests(Alliance alliance, string pageToken, Action<IAlliance> onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new GetAllianceMembershipRequestsCommand(alliance, pageToken, (IAlliance resultAlliance) =>
                {
                    if (onSuccess != null)
                    {
                        onSuccess(resultAlliance);
                    }
                },
                onError));
        }

        public void StartAcceptAllianceRequest(AllianceMembershipRequest request, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            coroutineRunner.StartProfiledCoroutine("AcceptAllianceMember", AcceptAllianceRequest(request, onSuccess, onError));
        }

        /// <summary>
        /// The command's result is not inspected. Analytics credit MyAlliance rather than the
        /// alliance in the request.
        /// </summary>
        private IEnumerator AcceptAllianceRequest(AllianceMembershipRequest request, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new AcceptJoinAllianceCommand(request, (AcceptJoinAllianceResult result) =>
                {
                    PangolinAnalytics.TrackAllianceJoinRequestAccepted(MyAlliance, request.Clide);

                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                onError));
        }

        public void StartRejectAllianceRequest(AllianceMembershipRequest request, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            coroutineRunner.StartProfiledCoroutine("RejectAllianceMember", RejectAllianceRequest(request, onSuccess, onError));
        }

        /// <summary>
        /// Mirrors acceptance: the result is ignored, and MyAlliance plus the requester's Clide are
        /// reported.
        /// </summary>
        private IEnumerator RejectAllianceRequest(AllianceMembershipRequest request, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new RejectJoinAllianceCommand(request, (RejectJoinAllianceResult result) =>
                {
                    PangolinAnalytics.TrackAllianceJoinRequestRejected(MyAlliance, request.Clide);

                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                onError));
        }

        public void StartKickAllianceMember(AllianceMember member, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            coroutineRunner.StartProfiledCoroutine("KickAllianceMember", KickAllianceMember(member, onSuccess, onError));
        }

        /// <summary>
        /// The member's own BaseAlliance selects the alliance. No local member list or cache is
        /// changed after the kick.
        /// </summary>
        private IEnumerator KickAllianceMember(AllianceMember member, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            yield return App.Instance.Network.TryConnectNow(5f);
            yield return App.Instance.Network.ConnectionProvider.GameService.ExecuteCoroutine(new KickAllianceMemberCommand(member.BaseAlliance, member, () =>
                {
                    PangolinAnalytics.TrackAllianceMemberKicked(member.BaseAlliance, member.Clide);
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                },
                onError));
        }
    }
}
