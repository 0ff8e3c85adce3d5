// Stand-in for UnityEngine.Application and PlayerPrefs: a plain device with no screen and no store.
// persistentDataPath is env PANGOLIN_DATA_PATH, else <local app data>/pangolin; PlayerPrefs live in a file there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public sealed class Application
    {
        public const string DataPathVariable = "PANGOLIN_DATA_PATH";
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        Application() { }

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// This can be set and defaults to the host operating system. Unity's Application.platform
        /// is read-only and reports the platform the player was built for.
        /// </summary>
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// This can be set, as can identifier below. In Unity both are read-only and come from the
        /// player settings.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static string identifier { get; set; } = "com.pelvotro.pangolin";
        public static string productName { get { return "pangolin"; } }
        public static string companyName { get { return "pelvotro"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string lastOpenedURL { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable(DataPathVariable);
                var path = !string.IsNullOrEmpty(env) ? env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "pangolin");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string temporaryCachePath
        {
            get { var path = Path.Combine(persistentDataPath, "Cache"); Directory.CreateDirectory(path); return path; }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        // No browser on this device: the URL is only kept.
        public static void OpenURL(string url) { lastOpenedURL = url; }
        /// <summary>
        /// Only EngineLoop.QuitRequested is set, whereas Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null) return;
            foreach (LogCallback cb in h.GetInvocationList())
            {
                try { cb(condition, stackTrace, type); } catch (Exception e) { Console.WriteLine("Exception in logMessageReceived: " + e); }
            }
        }
    }

    public sealed class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        PlayerPrefs() { }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                var file = FilePath;
                if (values != null && loadedFrom == file) return values;
                values = new Dictionary<string, object>();
                loadedFrom = file;
                if (!File.Exists(file)) return values;
                try
                {
                    using (var r = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
                        foreach (var p in JObject.Load(r).Properties())
                        {
                            var v = p.Value;
                            values[p.Name] = v.Type == JTokenType.Integer ? (object)v.Value<int>() : v.Type == JTokenType.Float ? (object)v.Value<float>() : v.Value<string>();
                        }
                }
                catch (JsonException e) { Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message); }
                return values;
            }
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        /// <summary>
        /// Only a value stored as an int is returned. For example, a key saved with SetFloat gives
        /// defaultValue here, and the same holds for the float and string getters below.
        /// </summary>
        public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            var o = new JObject();
            foreach (var kv in Values)
                o[kv.Key] = kv.Value is int i ? new JValue(i) : kv.Value is float f ? new JValue((double)f) : new JValue((string)kv.Value);
            File.WriteAllText(FilePath, o.ToString());
        }

        internal static void Reload() { values = null; }
    }
}
