// Stand-in for UnityEngine.Resources and TextAsset. Text and bytes assets are files under RootPath
// (env PANGOLIN_RESOURCES_PATH, else the Resources folder beside the program); what a start program
// registers comes first; any other asset is missing art: a blank placeholder (a prefab is an empty
// GameObject named after the path, carrying the component type asked for).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public string text
        {
            get
            {
                int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, bom, data.Length - bom);
            }
        }
        public override string ToString() { return text; }
    }

    public sealed class Resources
    {
        public const string PathVariable = "PANGOLIN_RESOURCES_PATH";
        static string rootPath;
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Type[]> classes = new Dictionary<string, Type[]>();
        static readonly Dictionary<string, Action<GameObject>> setups = new Dictionary<string, Action<GameObject>>();

        Resources() { }

        /// <summary>Folder the text/bytes assets are read from.</summary>
        public static string RootPath
        {
            get
            {
                if (rootPath != null) return rootPath;
                var env = Environment.GetEnvironmentVariable(PathVariable);
                if (!string.IsNullOrEmpty(env)) return env;
                var beside = Path.Combine(AppContext.BaseDirectory, "Resources");
                return Directory.Exists(beside) ? beside : Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
            set { rootPath = value; }
        }

        /// <summary>Makes an asset answer Resources.Load for the path (a start program's prefabs, sprites, ...).</summary>
        public static void Register(string path, Object asset) { registered[Norm(path)] = asset; }

        /// <summary>
        /// Names the classes a path's prefab (or, for a folder, each prefab in it) carries where the game loads it as a base
        /// class or a plain GameObject (a screen loaded as a BaseDialog, the widgets a screen without a class of its own
        /// holds, the views in a folder of the race's prefabs): its placeholder carries them, with their parts.
        /// </summary>
        public static void RegisterClass(string path, params Type[] components) { classes[Norm(path)] = components; }

        /// <summary>
        /// As RegisterClass; then setup sets on the placeholder what its parts alone don't give (a list the code indexes); what
        /// it adds gets its parts too, and a sprite renderer it adds a blank sprite.
        /// </summary>
        public static void RegisterClass(string path, Action<GameObject> setup, params Type[] components)
        {
            RegisterClass(path, components);
            setups[Norm(path)] = setup;
        }

        /// <summary>Builds a prefab: the GameObjects made inside build are assets (no messages, not in the scene) until instantiated.</summary>
        public static GameObject CreatePrefab(string name, Action<GameObject> build = null)
        {
            EngineLoop.assetDepth++;
            try
            {
                var go = new GameObject(name);
                if (build != null) build(go);
                return go;
            }
            finally { EngineLoop.assetDepth--; }
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var type = systemTypeInstance ?? typeof(Object);
            path = Norm(path);
            Object found;
            if (registered.TryGetValue(path, out found))
            {
                if (type.IsInstanceOfType(found)) return found;
                if (found is GameObject g) return g.GetComponent(type);
                return null;
            }
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out found)) return found;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var file = FindFile(path);
                if (file != null) found = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            }
            if (found == null) found = Placeholder(path, type);
            cache[key] = found;
            return found;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            var list = registered.Where(kv => kv.Key == path || kv.Key.StartsWith(path + "/") || path == "")
                .Select(kv => kv.Value).Where(type.IsInstanceOfType).ToList();
            var dir = Path.Combine(RootPath, path);
            if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
                    list.Add(new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) });
            return list.ToArray();
        }

        public static T GetBuiltinResource<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        public static void UnloadAsset(Object assetToUnload) { }

        internal static void ClearCache() { cache.Clear(); prefabs.Clear(); }

        static string Norm(string path) { return path.Replace('\\', '/').Trim('/'); }

        static string FindFile(string path)
        {
            try
            {
                var full = Path.Combine(RootPath, path);
                if (File.Exists(full)) return full;
                var dir = Path.GetDirectoryName(full);
                if (!Directory.Exists(dir)) return null;
                return Directory.GetFiles(dir, Path.GetFileName(full) + ".*")
                    .Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            }
            catch (IOException) { return null; }
        }

        static Object Placeholder(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Type[] named = null;
            string folder = path;
            while (folder.Length > 0 && !classes.TryGetValue(folder, out named)) folder = folder.Substring(0, Math.Max(0, folder.LastIndexOf('/')));
            if (named != null)
            {
                GameObject go;
                bool made = prefabs.TryGetValue(path, out go) && go != null;
                foreach (var c in named) go = Prefab(path, name, c);
                Action<GameObject> setup;
                if (!made && setups.TryGetValue(folder, out setup))
                {
                    EngineLoop.assetDepth++;
                    try
                    {
                        setup(go);
                        foreach (var part in go.GetComponentsInChildren<MonoBehaviour>(true)) Cloner.FillParts(part, 0); // the parts of what setup added
                        foreach (var renderer in go.GetComponentsInChildren<SpriteRenderer>(true)) if (renderer.sprite == null) renderer.sprite = Cloner.BlankSprite();
                    }
                    finally { EngineLoop.assetDepth--; }
                }
                if (type.IsAssignableFrom(typeof(GameObject))) return go;
                if (go.GetComponent(type) != null) return go.GetComponent(type);
            }
            if (type == typeof(Object) || type == typeof(GameObject)) return Prefab(path, name, null);
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                return type.IsAbstract || type.IsInterface ? null : Prefab(path, name, type).GetComponent(type);
            if (type.IsAbstract || type == typeof(TextAsset)) return null;
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
            else if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) asset = new Texture2D(1, 1);
            else if (type == typeof(Material)) asset = new Material((Shader)null);
            else if (type.GetConstructor(Type.EmptyTypes) != null) asset = (Object)Activator.CreateInstance(type);
            else return null;
            asset.name = name;
            return asset;
        }

        static GameObject Prefab(string path, string name, Type component)
        {
            GameObject go;
            if (!prefabs.TryGetValue(path, out go) || go == null) prefabs[path] = go = CreatePrefab(name);
            if (component != null && go.GetComponent(component) == null)
            {
                EngineLoop.assetDepth++;
                try { Cloner.FillParts(go.AddComponent(component), 0); } finally { EngineLoop.assetDepth--; }
            }
            return go;
        }
    }
}
