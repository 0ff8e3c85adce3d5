// Stand-in for the Android local notifications plugin (the global LocalNotification class): this device has no
// notification service, so nothing is scheduled or cancelled.
using System;
using UnityEngine;

public class LocalNotification
{
    public class Action
    {
        public Action(string identifier, string title)
        {
            Identifier = identifier;
            Title = title;
        }

        public string Identifier { get; private set; }
        public string Title { get; private set; }
        public bool Foreground { get; set; }
        public string Icon { get; set; }
    }

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights,
        string bigIcon, string smallIcon, string soundName, string channel, string trackingName, params Action[] actions) { }

    public static void CancelNotification(int id) { }
}
