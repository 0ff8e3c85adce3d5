/*
 * Wraps the Fabric EventManager for one-shot sound effects and a single tracked music event.
 * EnsureInitialized instantiates the Resources "Audio" prefab when no FabricManager exists, caches
 * the manager and EventManager in statics, and returns the Sound component on the manager's
 * GameObject. Every posting method needs eventManager to have been set by that call first. Music
 * is tracked through currentMusicEvent and MusicState: PlayMusic swaps the current event,
 * SetMusicPaused moves between Play and Pause, and MusicNotificationHandler marks Finished on
 * completion, which Radio polls to advance tracks.
 */
using System;
using Fabric;
using UnityEngine;
using pelvotro.pangolin.events;
using UnityEngine.Assertions;

public class Sound : MonoBehaviour
{
    public enum MusicStates
    {
        Stop,
        Play,
        Pause,
        /// <summary>
        /// Finished is reached only through MusicNotificationHandler, which keeps a natural end
        /// distinct from an explicit stop.
        /// </summary>
        Finished
    }

    private const string DEBUG_LOGS_KEY = "SoundDebugLogs";

    public static FabricManager FabricRoot { get; private set; }
    private static EventManager eventManager;

    /// <summary>
    /// Empty means no music is tracked. PlayMusic sets it only after a successful post, and
    /// StopMusic keeps it so StartMusic can replay it.
    /// </summary>
    private string currentMusicEvent = string.Empty;

    private static bool debugLogs;

    public MusicStates MusicState { get; private set; } = MusicStates.Stop;

    public static Sound EnsureInitialized()
    {
        Sound sound = null;
        try
        {
            // FabricRoot stays null if the prefab yields no FabricManager, so this call returns
            // null and the next call retries.
            if (FabricRoot == null)
            {
                if (FabricManager.Instance == null)
                {
                    GameObject audio = GetAudioPrefab();
                    Instantiate(audio);
                }
                FabricRoot = FabricManager.Instance;
                if (FabricRoot)
                {
                    eventManager = EventManager.Instance;
                    Logger.InfoCh("load", "Sound Loaded");
                }
            }
            if (FabricRoot)
            {
                // The Sound component must sit on the same GameObject as the FabricManager;
                // otherwise this returns null.
                sound = FabricRoot.GetComponent<Sound>();
            }
        }
        catch (Exception ex)
        {
            // Failures end here as a warning and a null result, including a missing prefab that
            // makes Instantiate throw.
            Debug.LogWarning("Error initialising sound engine: " + ex);
        }

        return sound;
    }

    internal void StartMusic()
    {
        if (!string.IsNullOrEmpty(currentMusicEvent))
        {
            eventManager.PostEventNotify(currentMusicEvent, EventAction.PlaySound, MusicNotificationHandler);
            MusicState = MusicStates.Play;
        }
    }

    internal void StopMusic()
    {
        if (!string.IsNullOrEmpty(currentMusicEvent))
        {
            eventManager.PostEventNotify(currentMusicEvent, EventAction.StopSound, MusicNotificationHandler);
            MusicState = MusicStates.Stop;
        }
    }

    private void Awake()
    {
        debugLogs = PlayerPrefs.GetInt(DEBUG_LOGS_KEY, 0) == 1;
        if (App.Instance)
        {
            App.Instance.Bus.AddListener<BodyAttachedEvent>(HandleBodyAttached);
        }
        DontDestroyOnLoad(gameObject);
    }

    private void HandleBodyAttached(BodyAttachedEvent attach)
    {
        var vehicleBody = attach.bodyConfig;

        // A null config or an empty clip name leaves the previous body_signature switch value in
        // place.
        if (vehicleBody != null && !string.IsNullOrEmpty(vehicleBody.soundClipName))
        {
            App.Instance.Sound.SetSwitch("body_signature", vehicleBody.soundClipName);
        }
    }

    public static GameObject GetAudioPrefab()
    {
        return Resources.Load("Audio") as GameObject;
    }

    public bool Play(string eventName)
    {
        return Play(eventName, null);
    }

    public void Stop(string eventName)
    {
        if (!eventManager.PostEvent(eventName, EventAction.StopSound))
        {
            Logger.WarnCh("Audio", "Sound.Stop FAILED:", eventName);
        }
    }

    internal void SetMusicPaused(bool pause)
    {
        if (!string.IsNullOrEmpty(currentMusicEvent))
        {
            // Only Play to Pause and Pause to Play are handled; Stop and Finished are left
            // untouched.
            if (pause && MusicState == MusicStates.Play)
            {
                eventManager.PostEventNotify(currentMusicEvent, EventAction.PauseSound, MusicNotificationHandler);
                MusicState = MusicStates.Pause;
            }
            else if (!pause && MusicState == MusicStates.Pause)
            {
                eventManager.PostEventNotify(currentMusicEvent, EventAction.ResumeSound, MusicNotificationHandler);
                MusicState = MusicStates.Play;
            }
        }
    }

    internal void ToggleMusicPaused()
    {
        // Play requests a pause and Pause requests a resume. From Stop or Finished it requests a
        // pause, which SetMusicPaused ignores.
        SetMusicPaused(MusicState != MusicStates.Pause);
    }

    /// <summary>
    /// Returns false without posting when a non-music sound is muted or the name is empty; only a
    /// rejected post is logged. A notify callback switches the call to PostEventNotify so the
    /// caller hears about completion.
    /// </summary>
    public bool Play(string eventName, OnEventNotify notifyEvent, bool isMusic = false)
    {
        // Mute sounds
        if(!isMusic && !PlayerPrefKeys.SoundEnabledValueCached)
        {
            return false;
        }

        if (string.IsNullOrEmpty(eventName))
        {
            return false;
        }
        bool success;

        if (notifyEvent == null)
        {
            success = eventManager.PostEvent(eventName);

        }
        else
        {
            success = eventManager.PostEventNotify(eventName, notifyEvent);
        }

        if (!success)
        {
            Logger.WarnCh("Audio", "Sound.Play FAILED:", eventName, notifyEvent, isMusic ? "MUSIC" : "SFX");
        }

        return success;
    }

    public bool PlayMusic(string eventName)
    {
        // Stops and forgets the old event first, so a failed new post leaves no current music and
        // the state at Stop. With an empty name, only this stop runs.
        if (!string.IsNullOrEmpty(currentMusicEvent))
        {
            eventManager.PostEventNotify(currentMusicEvent, EventAction.StopSound, MusicNotificationHandler); // no fade, just stop music
            currentMusicEvent = string.Empty;
        }

        if (!string.IsNullOrEmpty(eventName))
        {
            MusicState = Play(eventName, MusicNotificationHandler, true) ? MusicStates.Play : MusicStates.Stop;
            if (MusicState == MusicStates.Play)
            {
                currentMusicEvent = eventName;
            }
        }

        return MusicState == MusicStates.Play;
    }

    public void SetSwitch(string eventName, string switchValue)
    {
        eventManager.PostEvent(eventName, EventAction.SetSwitch, switchValue);
    }

    public void MusicNotificationHandler(EventNotificationType type, string eventName, object info, GameObject gameObject)
    {
        // Matching by name ignores completion notices from an event that is no longer current.
        if (eventName == currentMusicEvent && type == EventNotificationType.OnComplete)
        {
            MusicState = MusicStates.Finished;
        }
    }

    public bool DebugLogs
    {
        get => debugLogs;
        set
        {
            debugLogs = value;
            // Written under the same key that Awake reads, so Awake restores the setting on later
            // launches.
            PlayerPrefs.SetInt(DEBUG_LOGS_KEY, value ? 1 : 0);
        }
    }
}
