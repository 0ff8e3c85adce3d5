// Stand-in for Unity's device, input, animation, physics and platform types: a plain device with no screen, the
// pointer its host sets, box colliders that meet, no Java and no animation art; they hold their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public sealed class Screen
    {
        Screen() { }
        /// <summary>No screen: 0 x 0 until SetResolution gives a size.</summary>
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static float dpi { get { return 0f; } }
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; }
        public static Rect safeArea { get { return new Rect(0f, 0f, width, height); } }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }

    /// <summary>No screen to capture: a screenshot is never written.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { Debug.LogWarning("No screen to capture for " + filename); }
    }

    public sealed class SystemInfo
    {
        SystemInfo() { }
        public const string unsupportedIdentifier = "n/a";
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        // Kept in a file beside PlayerPrefs, so one data folder is one device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                var id = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, id);
                return id;
            }
        }
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return false; }
        /// <summary>
        /// Both always give false here, even for RGBA32. Unity reports what the device's graphics
        /// API supports, so common formats such as RGBA32 give true there.
        /// </summary>
        public static bool SupportsTextureFormat(TextureFormat format) { return false; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public sealed class Input
    {
        Input() { }
        static Vector3 position, nextPosition;
        static bool held, nextHeld, down, up;

        /// <summary>
        /// The device's pointer as its host (a touch screen) reports it: where it is and whether it is held. Read from the next
        /// frame on: button 0 is held, with GetMouseButtonDown and Up on the frame the hold starts or ends.
        /// </summary>
        public static void SetPointer(Vector3 pointerPosition, bool pointerHeld) { nextPosition = pointerPosition; nextHeld = pointerHeld; }

        internal static void NextFrame()
        {
            down = nextHeld && !held;
            up = !nextHeld && held;
            held = nextHeld;
            position = nextPosition;
        }

        internal static void Reset() { position = nextPosition = Vector3.zero; held = nextHeld = down = up = false; }

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return 0; } }
        public static bool touchSupported { get { return false; } }
        public static bool anyKey { get { return false; } }
        public static Vector3 mousePosition { get { return position; } }
        /// <summary>
        /// Only button 0 reports, from the pointer the host sets, and buttons 1 and 2 always read
        /// as up. Unity reads the real mouse.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        /// <summary>
        /// Keys never read as pressed here, and any axis gives 0. Unity reports the keyboard, and
        /// its GetAxis throws an ArgumentException for an axis name not set up in its input
        /// settings.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    // No Java on this device: every Java class or object fails to load, as it does off Android.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new AndroidJavaException("Java class '" + className + "' is only available on Android"); }
        internal AndroidJavaObject() { }
        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public void CallStatic(string methodName, params object[] args) { }
        public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new AndroidJavaException("Java class '" + className + "' is only available on Android"); }
    }

    public sealed class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        WWW() { }
        public override bool keepWaiting { get { return false; } }
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return System.Net.WebUtility.UrlDecode(s); }
        public void Dispose() { }
    }

    public sealed class Animator : Behaviour
    {
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
            return (int)h;
        }
        public float speed { get; set; } = 1f;
        /// <summary>No animator controller (missing art): Play finds no state, the current state stays empty.</summary>
        public void Play(int stateNameHash) { Play(stateNameHash, -1); }
        public void Play(int stateNameHash, int layer) { Debug.LogWarning("Animator.Play: no animator controller holds state " + stateNameHash); }
        public void Play(string stateName) { Play(StringToHash(stateName), -1); }
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetInteger(string name, int value) { }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get { return 0; } }
        /// <summary>
        /// normalizedTime is fixed at 1 and IsName is always false, so any state reads as already
        /// finished and never as the one asked for. Unity reports the playing state's progress.
        /// </summary>
        public float normalizedTime { get { return 1f; } }
        public float length { get { return 0f; } }
        public bool IsName(string name) { return false; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public bool legacy { get; set; }
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get { return false; } }
        public bool Play() { return false; }
        public void Stop() { }
        public IEnumerator GetEnumerator() { return new object[0].GetEnumerator(); }
    }

    // A particle system with no particles: it plays for its duration, then is no longer alive.
    public sealed class ParticleSystem : Component
    {
        double startedAt = double.NegativeInfinity;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; }
        public bool isPlaying { get { return loop ? !double.IsNegativeInfinity(startedAt) : Time.timeAsDouble - startedAt < duration; } }
        public void Play() { startedAt = Time.timeAsDouble; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { startedAt = double.NegativeInfinity; }
        public void Stop(bool withChildren) { Stop(); }
        public void Clear() { }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    // Boxes only, no forces: each frame, before Update, the enabled 2D box colliders of active objects are laid out from
    // their transform, offset and size (the box around the turned corners); two that begin to overlap send
    // OnTriggerEnter2D to the scripts on both objects. A ray meets the colliders on the masked layers that it crosses.
    public class Physics2D
    {
        public const int AllLayers = -1;
        static HashSet<long> touching = new HashSet<long>();

        static List<KeyValuePair<Collider2D, Rect>> Boxes(int layerMask)
        {
            var boxes = new List<KeyValuePair<Collider2D, Rect>>();
            foreach (var g in EngineLoop.LiveGameObjects())
            {
                if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
                foreach (var c in g.GetComponents<BoxCollider2D>())
                {
                    if (!c.enabled) continue;
                    Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
                    for (int corner = 0; corner < 4; corner++)
                    {
                        Vector2 p = c.transform.TransformPoint(c.offset + Vector2.Scale(c.size, new Vector2(corner % 2 - 0.5f, corner / 2 - 0.5f)));
                        min = Vector2.Min(min, p);
                        max = Vector2.Max(max, p);
                    }
                    boxes.Add(new KeyValuePair<Collider2D, Rect>(c, Rect.MinMaxRect(min.x, min.y, max.x, max.y)));
                }
            }
            return boxes;
        }

        internal static void Simulate()
        {
            var boxes = Boxes(AllLayers);
            var now = new HashSet<long>();
            var entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Collider2D a = boxes[i].Key, b = boxes[j].Key;
                    // Unity sends OnTriggerEnter2D only when one collider is a trigger and a
                    // Rigidbody2D is involved, and otherwise sends OnCollisionEnter2D. Here any
                    // overlapping pair gets OnTriggerEnter2D whatever isTrigger says, and no exit
                    // or stay message is ever sent.
                    if (a.gameObject == b.gameObject || !boxes[i].Value.Overlaps(boxes[j].Value)) continue;
                    long pair = Math.Min(a.GetInstanceID(), b.GetInstanceID()) * (1L << 32) + (uint)Math.Max(a.GetInstanceID(), b.GetInstanceID());
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            touching = now;
            foreach (var pair in entered)
            {
                Enter(pair.Key, pair.Value);
                Enter(pair.Value, pair.Key);
            }
        }

        static void Enter(Collider2D collider, Collider2D other)
        {
            if (!collider || !other || !collider.gameObject.activeInHierarchy) return;
            foreach (var b in collider.gameObject.GetComponents<MonoBehaviour>()) EngineLoop.Send(b, EngineLoop.Msg.OnTriggerEnter2D, other);
        }

        internal static void Reset() { touching.Clear(); }

        /// <summary>
        /// Unity's default mask is Physics2D.DefaultRaycastLayers, which leaves out the Ignore
        /// Raycast layer. This overload and the next one search all layers instead.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, float.PositiveInfinity, AllLayers); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction, distance, AllLayers); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            direction = direction.normalized;
            foreach (var box in Boxes(layerMask))
            {
                // Where the ray enters the box (slab test), within the distance.
                float near = 0f, far = distance;
                Rect r = box.Value;
                bool crosses = true;
                for (int axis = 0; axis < 2 && crosses; axis++)
                {
                    float o = origin[axis], d = direction[axis], lo = axis == 0 ? r.xMin : r.yMin, hi = axis == 0 ? r.xMax : r.yMax;
                    if (Math.Abs(d) < 1e-6f) { crosses = o >= lo && o <= hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    crosses = near <= far;
                }
                // The normal here is the reverse of the ray, not the normal of the face that was
                // hit as in Unity.
                if (crosses) hits.Add(new RaycastHit2D { collider = box.Key, distance = near, point = origin + direction * near, normal = -direction });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public sealed class GUILayoutOption { }
    public class GUIContent
    {
        public static GUIContent none = new GUIContent();
        public string text = "";
    }
    public sealed class GUIStyle
    {
        public string name = "";
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
    }
    // No screen to draw on: immediate-mode GUI calls do nothing.
    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) { }
        public static void EndArea() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
    }
}
