/*
 * Android backend that records every id it schedules in a comma-separated PlayerPrefs string. This
 * lets a later clear, even in a new launch, cancel them by id. Ids count up from the Unix second
 * at which the class was first used. Launches therefore get distinct ids as long as fewer are
 * queued than seconds pass between launches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using UnityEngine;

public class AndroidNotifications : INotifications
{
	private const string NOTIFICATION_ID_PREF = "torvinex.LocalNotificationIds";
	private static int idCounter;


	static AndroidNotifications() {
		idCounter = DateUtils.DateTimeToUnixSecs(DateTime.Now);
	}
	
	public void Register() {
	}

	public void ClearNotifications() {
		foreach (int nId in GetNotificationIds()) {
			LocalNotification.CancelNotification(nId);
		}

		ClearNotificationIds();
	}

	public void EnqueueNotification(NotificationParameters notification) {
		int id = idCounter++;

		List<int> notificationIds = GetNotificationIds();
		notificationIds.Add(id);
		// The id list is written before sending but reaches disk only when
		// FinishedAddingNotifications saves PlayerPrefs.
		SetNotificationIds(notificationIds);

		LocalNotification.SendNotification(
			id,
			notification.notificationTime - DateTime.UtcNow,
			notification.androidTitle,
			notification.androidBody,
			notification.backgroundColour,
			true,
			true,
			true,
			notification.bigIcon,
			notification.icon,
			null,
			"default",
			notification.trackingName,
			Array.ConvertAll(notification.actions, n => new LocalNotification.Action(n.identifier, Lang.Tran(n.title_id))
			{
				Foreground = n.foreground, Icon = n.icon
			}));
	}

	public void FinishedAddingNotifications() {
		PlayerPrefs.Save();
	}

	private static void SetNotificationIds(List<int> notificationIds) {
		// For example, ids 101 and 102 are stored as "101,102".
		var buffer = string.Join(",", notificationIds.Select(i => i.ToString()).ToArray());
		PlayerPrefs.SetString(NOTIFICATION_ID_PREF, buffer);
	}

	private static List<int> GetNotificationIds() {
		string notificationIds = PlayerPrefs.GetString(NOTIFICATION_ID_PREF, string.Empty);
		if (string.IsNullOrEmpty(notificationIds)) {
			return new List<int>();
		}

		// A missing or empty pref gives an empty list. Any entry that isn't an integer makes
		// int.Parse throw.
		return notificationIds.Split(',').Select(int.Parse).ToList();
	}


	private static void ClearNotificationIds() {
		PlayerPrefs.DeleteKey(NOTIFICATION_ID_PREF);
	}
}
