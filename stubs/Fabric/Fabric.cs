// Stand-in for the Fabric audio engine (Fabric, Fabric.Core): FabricManager and EventManager are components of
// the audio object, found through Instance once awake. Events are taken (the last ones kept) and nothing plays, as on
// a device with no audio output: posting succeeds and no notification ever comes (no sound starts, so none completes).
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction { PlaySound, StopSound, PauseSound, ResumeSound, SetSwitch }

    public enum EventNotificationType { OnComplete }

    public delegate void OnEventNotify(EventNotificationType type, string eventName, object info, GameObject gameObject);

    public class FabricManager : MonoBehaviour
    {
        static FabricManager instance;

        public static FabricManager Instance { get { return instance; } }

        void Awake()
        {
            if (instance == null) instance = this;
            if (GetComponent<EventManager>() == null) gameObject.AddComponent<EventManager>();
        }

        void OnDestroy()
        {
            if (ReferenceEquals(instance, this)) instance = null;
        }
    }

    /// <summary>A group of the audio object's sounds (e.g. Audio/MUSIC); nothing plays, so a pitch is only kept.</summary>
    public class GroupComponent : MonoBehaviour
    {
        public float Pitch { get; private set; } = 1f;
        public void SetPitch(float pitch) { Pitch = pitch; }
    }

    public class EventManager : MonoBehaviour
    {
        static EventManager instance;

        public static EventManager Instance { get { return instance; } }

        void Awake()
        {
            if (instance == null) instance = this;
        }

        void OnDestroy()
        {
            if (ReferenceEquals(instance, this)) instance = null;
        }

        /// <summary>The last events posted, as "action event [parameter]", so a run can show what the game asked for.</summary>
        public readonly List<string> Posted = new List<string>();

        public bool PostEvent(string eventName) { return PostEvent(eventName, EventAction.PlaySound, null); }

        public bool PostEvent(string eventName, EventAction eventAction) { return PostEvent(eventName, eventAction, null); }

        public bool PostEvent(string eventName, EventAction eventAction, object parameter)
        {
            if (string.IsNullOrEmpty(eventName)) return false;
            if (Posted.Count == 100) Posted.RemoveAt(0);
            Posted.Add(eventAction + " " + eventName + (parameter != null ? " " + parameter : ""));
            return true;
        }

        public bool PostEventNotify(string eventName, OnEventNotify notify) { return PostEvent(eventName, EventAction.PlaySound, null); }

        public bool PostEventNotify(string eventName, EventAction eventAction, OnEventNotify notify) { return PostEvent(eventName, eventAction, null); }
    }
}

namespace Fabric.Core
{
    // The namespace is imported by the game's files; nothing in it is used.
    internal static class Marker { }
}
