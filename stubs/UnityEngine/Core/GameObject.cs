// Stand-in for UnityEngine.GameObject: components, activation, tags, finding by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal Transform tr;
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfFlag = true, isAsset, dontDestroyOnLoad, dying;
        [NonSerialized] string tagName = "Untagged";

        public GameObject() : this(null) { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name ?? "New Game Object";
            isAsset = EngineLoop.assetDepth > 0;
            tr = new Transform();
            tr.go = this;
            this.components.Add(tr);
            EngineLoop.AddGameObject(this);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            isAsset = asset;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored here, while Unity reports an error when the tag is not defined in
        /// the Tag Manager.
        /// </summary>
        public string tag { get { return tagName; } set { tagName = value; } }
        public bool CompareTag(string tag) { return tagName == tag; }
        /// <summary>
        /// Always gives the active scene in this stub; in Unity an object reports the scene it
        /// belongs to, so one marked DontDestroyOnLoad gives the DontDestroyOnLoad scene.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = tr; t != null; t = t.parentTr) if (!t.go.activeSelfFlag) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object is silently skipped here, whereas Unity throws
            // MissingReferenceException when SetActive is called on a destroyed GameObject.
            if (activeSelfFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            EngineLoop.ActivationChanged(this, was);
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in EngineLoop.LiveRoots())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    Transform t = root.tr;
                    for (int i = 1; t != null && i < parts.Length; i++) t = t.children.FirstOrDefault(c => c.go.name == parts[i]);
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
                return null;
            }
            return EngineLoop.LiveGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // Components
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return EngineLoop.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Collect<T>(false, false, true); }
        public Component[] GetComponents(Type type) { return components.Where(type.IsInstanceOfType).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = Collect<T>(true, includeInactive, false);
            return found.Length > 0 ? found[0] : default(T);
        }
        public Component GetComponentInChildren(Type type) { return (Component)(object)Walk(tr, type, true, false, false).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false, true); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, true); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        { results.Clear(); results.AddRange(Collect<T>(true, includeInactive, true)); }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            if (!activeInHierarchy) return null;
            for (var t = tr; t != null; t = t.parentTr)
            {
                var c = t.go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = tr; t != null; t = t.parentTr)
                if (includeInactive || t.go.activeInHierarchy) list.AddRange(t.go.GetComponents<T>());
            return list.ToArray();
        }

        T[] Collect<T>(bool children, bool includeInactive, bool all)
        {
            var list = new List<T>();
            foreach (var c in Walk(tr, typeof(T), children, includeInactive || !children, all)) list.Add((T)(object)c);
            return list.ToArray();
        }

        // Depth-first, the object itself first; children only on active objects unless includeInactive.
        static IEnumerable<Component> Walk(Transform t, Type type, bool children, bool includeInactive, bool all)
        {
            var stack = new Stack<Transform>();
            stack.Push(t);
            while (stack.Count > 0)
            {
                var cur = stack.Pop();
                if (includeInactive || cur.go.activeInHierarchy)
                {
                    foreach (var c in cur.go.components.ToArray())
                        if (type.IsInstanceOfType(c)) { yield return c; if (!all) yield break; }
                }
                if (!children) yield break;
                for (int i = cur.children.Count - 1; i >= 0; i--) stack.Push(cur.children[i]);
            }
        }
    }
}
