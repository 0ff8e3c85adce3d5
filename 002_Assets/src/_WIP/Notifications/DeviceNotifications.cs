/*
 * Gives the game one static entry point for local notifications, plus the data each notification
 * carries. A platform backend is created only outside the editor, so in the editor every call is a
 * silent no-op. Callers clear, enqueue any number, then call FinishedAddingNotifications so the
 * backend can complete the batch.
 */
using System;
using pelvotro.pangolin.config;
using UnityEngine;

public class NotificationParameters
{
	public string trackingName;
	public string iosBody;
	public string androidTitle;
	public string androidBody;
	public string icon;
	public string bigIcon;
	public string image;
	public Color32 backgroundColour;
	public DateTime notificationTime;
	public LocalNotificationAction[] actions;
}

public static class Notifications
{
	private static readonly INotifications instance;

	static Notifications() {
		if (!Application.isEditor) {
			instance = new AndroidNotifications();
		}
	}

	public static void Register() {
		if (instance != null) {
			instance.Register();
		}
	}

	public static void ClearLocalNotifications() {
		if (instance != null) {
			instance.ClearNotifications();
		}
	}

	public static void EnqueueNotification(NotificationParameters notification) {
		if (instance != null) {
			instance.EnqueueNotification(notification);
		}
	}

	public static void FinishedAddingNotifications() {
		if (instance != null) {
			instance.FinishedAddingNotifications();
		}
	}

	/// <summary>
	/// The Conditional attribute strips calls to these methods unless DEVICE_NOTIFICATIONS_LOGGING
	/// is defined, and their bodies are empty either way.
	/// </summary>
	[System.Diagnostics.Conditional("DEVICE_NOTIFICATIONS_LOGGING")]
	private static void DebugLog(string channel, object o1, object o2) {
	}

	[System.Diagnostics.Conditional("DEVICE_NOTIFICATIONS_LOGGING")]
	private static void DebugLog(string channel, object o1, object o2, object o3) {
	}
}
