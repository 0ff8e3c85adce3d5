/*
 * Holds the string constants that name analytics events and their parameter keys. Every key is a
 * group name, the ':' separator and a field, so DeviceParameters.OS is "device:os". Each nested
 * group class gets a lazily created singleton through ParameterGroupConfig, which exposes the
 * group name and an All list of keys. CommonObjectSchema passes that list to AddAll to put a whole
 * group into an event schema.
 */
using UnityEngine;

public static class CommonAnalyticEvents
{
    /// <summary>
    /// Group names serve both as key prefixes and as the Name each group config returns. Changing
    /// one renames every key in that group.
    /// </summary>
    public const string Root = "root";
    public const string Application = "application";
    public const string Attribution = "attribution";
    public const string Client = "client";
    public const string Device = "device";
    public const string Session = "session";
    public const string Attributes = "attributes";

    /// <summary>
    /// Event names join with '.' or '_' rather than the separator, giving "session.start",
    /// "session.end" and, below, "performance_startup", "performance_fps_buckets" and
    /// "performance_loading".
    /// </summary>
    public const string Event_SessionStart = Session + ".start";
    public const string Event_SessionEnd = Session + ".end";
    public const string Event_Performance = "performance";
    public const string Event_Performance_Startup = Event_Performance + "_startup";
    public const string Event_Performance_FPS_Buckets = Event_Performance + "_fps_buckets";
    public const string Event_Performance_Loading = Event_Performance + "_loading";

    /// <summary>
    /// Joins the group name and the field inside every parameter key. CommonObjectSchema reports
    /// this same value as its separator.
    /// </summary>
    public const string Separator = ":";

    /// <summary>
    /// Lets a group be handled without knowing its concrete type: Name is the group name and All is
    /// its list of keys.
    /// </summary>
    public interface IParameterGroupConfig
    {
        string Name { get; }
        string[] All { get; }        
    }

    /// <summary>
    /// Gives each group class one shared instance through Instance. Concrete is the subclass
    /// itself, as in RootParameters : ParameterGroupConfig&lt;RootParameters&gt;.
    /// </summary>
    public abstract class ParameterGroupConfig<Concrete> : IParameterGroupConfig
        where Concrete : new()
    {
        /// <summary>
        /// Static fields of a generic type exist once per type argument, so each group subclass
        /// keeps its own instance.
        /// </summary>
        private static Concrete instance;
        public static Concrete Instance
        {
            get {
                if (instance == null)
                {
                    // For these class groups default(Concrete) is null, so the first access
                    // constructs the instance and later accesses return that same one.
                    instance = (default(Concrete) != null) ? default(Concrete) : new Concrete ();
                }
                return instance;
            }
        }

        public abstract string Name { get; }
        public abstract string[] All { get; }
    }

    public class RootParameters : ParameterGroupConfig<RootParameters>
    {
        /// <summary>
        /// GROUP_ID is "root:", so EventType is "root:event_type".
        /// </summary>
        public const string GROUP_ID = Root + Separator;
        public const string EventType = GROUP_ID + "event_type";
        public const string EventId = GROUP_ID + "event_id";
        public const string EventTime = GROUP_ID + "event_time";
        public const string EventSequence = GROUP_ID + "event_sequence";
        public const string EventVersion = GROUP_ID + "event_version";
        public const string Testing = GROUP_ID + "testing";

        public override string Name { get { return Root; } }
        /// <summary>
        /// Builds a new array on every call, so a caller changing the array it gets does not alter
        /// the list others receive.
        /// </summary>
        public override string[] All { get {
                return new string[] { EventType, EventId, EventTime, EventSequence, EventVersion, Testing };
            } }
    }

    public class ApplicationParameters : ParameterGroupConfig<ApplicationParameters>
    {
        public const string GROUP_ID = Application + Separator;
        public const string AppId = GROUP_ID + "app_id";
        public const string PackageName = GROUP_ID + "package_name";
        public const string Title = GROUP_ID + "title";
        public const string AppVersion = GROUP_ID + "app_version";
        public const string ConfigVersion = GROUP_ID + "config_version";
        public const string UnityVersion = GROUP_ID + "unity_version";
        /// <summary>
        /// The lower-case aliases hold the same strings, so app_id and AppId both give
        /// "application:app_id".
        /// </summary>
        public const string app_id = AppId, app_version = AppVersion, config_version = ConfigVersion;

        public override string Name { get { return Application; } }
        public override string[] All {
            get {
                return new string[] { AppId, AppVersion, ConfigVersion, UnityVersion, PackageName, Title };
            }
        }
    }

    public class AttributionParameters : ParameterGroupConfig<AttributionParameters>
    {
        public const string GROUP_ID = Attribution + Separator;
        public const string Provider = GROUP_ID + "provider";
        public const string Id = GROUP_ID + "id";

        public override string Name { get { return Attribution; } }
        public override string[] All {
            get {
                return new string[] { Provider, Id };
            }
        }
    }

    public class ClientParameters : ParameterGroupConfig<ClientParameters>
    {
        public const string GROUP_ID = Client + Separator;
        public const string PlayerId = GROUP_ID + "player_id";
        public const string PlayerLocalId = GROUP_ID + "player_local_id";

        public override string Name { get { return Client; } }
        public override string[] All {
            get {
                return new string[] { PlayerId, PlayerLocalId };
            }
        }
    }

    public class DeviceParameters : ParameterGroupConfig<DeviceParameters>
    {
        public const string GROUP_ID = Device + Separator;
        public const string AppStore = GROUP_ID + "app_store";
        public const string Timezone = GROUP_ID + "timezone";
        /// <summary>
        /// The key is "device:locale", while LocaleCountry and LocaleLanguage give "device:country"
        /// and "device:language".
        /// </summary>
        public const string LocaleCode = GROUP_ID + "locale";
        public const string LocaleCountry = GROUP_ID + "country";
        public const string LocaleLanguage = GROUP_ID + "language";
        public const string OS = GROUP_ID + "os";
        public const string OSVersion = GROUP_ID + "os_version";
        public const string Model = GROUP_ID + "model";
        public const string Height = GROUP_ID + "height";
        public const string Width = GROUP_ID + "width";
        public const string DPI = GROUP_ID + "dpi";
        public const string SimOperator = GROUP_ID + "sim_operator";
        public const string SimCountry = GROUP_ID + "sim_country";
        public const string SimCode = GROUP_ID + "sim_code";
        public const string Token = GROUP_ID + "token";

        public override string Name { get { return Device; } }
        /// <summary>
        /// All lists all 15 declared device keys.
        /// </summary>
        public override string[] All {
            get {
                return new string[] { AppStore, Timezone, LocaleCode, LocaleCountry, LocaleLanguage,
                    OS, OSVersion, Model, Height, Width, DPI, SimOperator, SimCountry, SimCode, Token };
            }
        }
    }

    public class SessionParameters : ParameterGroupConfig<SessionParameters>
    {
        public const string GROUP_ID = Session + Separator;
        public const string SessionId = GROUP_ID + "session_id";
        public const string StartTime = GROUP_ID + "start_time";
        public const string EndTime = GROUP_ID + "end_time";
        public const string Duration = GROUP_ID + "duration";
        /// <summary>
        /// Gives "session:config_version", a different key from
        /// ApplicationParameters.ConfigVersion, which is "application:config_version".
        /// </summary>
        public const string GameConfigVersion = GROUP_ID + "config_version";
        public const string session_id = SessionId, start_time = StartTime;

        public override string Name { get { return Session; } }
        /// <summary>
        /// EndTime and Duration are declared but left out of All, so AddAll on this group adds only
        /// the session id, start time and config version.
        /// </summary>
        public override string[] All {
            get {
                return new string[] {
                    SessionId,
                    StartTime,
                    GameConfigVersion
                };
            }
        }
    }

    public class PerformanceParameters : ParameterGroupConfig<PerformanceParameters>
    {
        /// <summary>
        /// Uses the Attributes group as its prefix, so keys read like "attributes:min_fps" and Name
        /// returns "attributes", not "performance".
        /// </summary>
        public const string GROUP_ID = Attributes + Separator;

        public const string num_samples = GROUP_ID + "num_samples";
        public const string min_fps = GROUP_ID + "min_fps";
        public const string max_fps = GROUP_ID + "max_fps";
        public const string average_fps = GROUP_ID + "average_fps";

        public const string initial_battery = GROUP_ID + "initial_battery";
        public const string final_battery = GROUP_ID + "final_battery";
        public const string battery_delta = GROUP_ID + "battery_delta";

        public const string initial_temperature = GROUP_ID + "initial_temperature";
        public const string final_temperature = GROUP_ID + "final_temperature";
        public const string temperature_delta = GROUP_ID + "temperature_delta";

        public const string startup_duration = GROUP_ID + "startup_duration";
        public const string loading_transition_id = GROUP_ID + "loading_transition_id";
        public const string loading_transition_first_duration = GROUP_ID + "loading_transition_first_duration";
        public const string loading_transition_average_duration = GROUP_ID + "loading_transition_average_duration";

        public const string fps_bucket_00_10 = GROUP_ID + "fps_bucket_00_10";
        public const string fps_bucket_10_15 = GROUP_ID + "fps_bucket_10_15";
        public const string fps_bucket_15_20 = GROUP_ID + "fps_bucket_15_20";
        public const string fps_bucket_20_25 = GROUP_ID + "fps_bucket_20_25";
        public const string fps_bucket_25_30 = GROUP_ID + "fps_bucket_25_30";
        public const string fps_bucket_30_35 = GROUP_ID + "fps_bucket_30_35";
        public const string fps_bucket_35_40 = GROUP_ID + "fps_bucket_35_40";
        public const string fps_bucket_40_45 = GROUP_ID + "fps_bucket_40_45";
        public const string fps_bucket_45_50 = GROUP_ID + "fps_bucket_45_50";
        public const string fps_bucket_50_55 = GROUP_ID + "fps_bucket_50_55";
        public const string fps_bucket_55_60 = GROUP_ID + "fps_bucket_55_60";
        public const string fps_bucket_60_plus = GROUP_ID + "fps_bucket_60_plus";

        public override string Name { get { return Attributes; } }
        /// <summary>
        /// All lists all 26 declared keys: four fps stats, three battery, three temperature, one
        /// startup duration, three loading and twelve fps buckets.
        /// </summary>
        public override string[] All {
            get {
                return new string[] {
                    num_samples, min_fps, max_fps, average_fps,
                    initial_battery, final_battery, battery_delta,
                    initial_temperature, final_temperature, temperature_delta,
                    startup_duration,
                    loading_transition_id, loading_transition_first_duration, loading_transition_average_duration,
                    fps_bucket_00_10, fps_bucket_10_15, fps_bucket_15_20, fps_bucket_20_25, fps_bucket_25_30, fps_bucket_30_35,
                    fps_bucket_35_40, fps_bucket_40_45, fps_bucket_45_50, fps_bucket_50_55, fps_bucket_55_60, fps_bucket_60_plus
                };
            }
        }
    }
};
