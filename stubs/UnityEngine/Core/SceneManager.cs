// Stand-in for UnityEngine.SceneManagement: LoadScene (done at the start of the next frame, as Unity does)
// destroys what isn't DontDestroyOnLoad, builds what EngineLoop.Scenes holds for the name, raises sceneLoaded.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string sceneName;
        internal int index;

        public string name { get { return sceneName; } }
        public int buildIndex { get { return index; } }
        public bool isLoaded { get { return sceneName != null; } }
        public bool IsValid() { return sceneName != null; }
        public GameObject[] GetRootGameObjects() { return EngineLoop.LiveRoots().Where(g => !g.dontDestroyOnLoad).ToArray(); }
        public override bool Equals(object other) { return other is Scene s && s.sceneName == sceneName; }
        public override int GetHashCode() { return sceneName == null ? 0 : sceneName.GetHashCode(); }
        public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName; }
        public static bool operator !=(Scene a, Scene b) { return a.sceneName != b.sceneName; }
    }

    public class SceneManager
    {
        /// <summary>Name of the scene a run starts in (the objects a start program creates live in it).</summary>
        public static string FirstSceneName = "Startup";
        static readonly List<string> names = new List<string>();
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Fixed at 1 in this stub, while Unity counts every loaded scene, so additive loads raise
        /// it.
        /// </summary>
        public static int sceneCount { get { return 1; } }
        public static Scene GetActiveScene()
        {
            if (active.sceneName == null) active = Named(FirstSceneName);
            return active;
        }
        public static void LoadScene(string sceneName) { EngineLoop.pendingScene = sceneName; }
        /// <summary>
        /// The mode is ignored, so an Additive load replaces the scene as Single does, while Unity
        /// keeps the loaded scenes and adds the new one.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineLoop.pendingScene = sceneName; }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new AsyncOperation(); }

        static Scene Named(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return new Scene { sceneName = name, index = names.IndexOf(name) };
        }
        internal static Scene Activate(string name) { GetActiveScene(); return active = Named(name); }
        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded == null) return;
            foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
            {
                try { h(scene, LoadSceneMode.Single); } catch (System.Exception e) { Debug.LogException(e); }
            }
        }
        internal static void ResetScenes() { active = default(Scene); }
    }
}
