/*
 * Rebuilds the whole set of pending local notifications from config on a timer. Service is polled
 * and, at most once every 30 seconds, starts the RescheduleAll coroutine. That coroutine clears
 * every queued notification, waits a frame, then works out a fire time for each config whose
 * requirement the current profile meets. ScheduleNotification picks one valid payload at random,
 * translates its texts and hands them to Notifications for queueing. Because everything is cleared
 * and rebuilt each pass, fire times follow the latest profile state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using Logic.Requirements;
using UnityEngine;

public class PangolinNotifications
{
	/// <summary>
	/// The first pass can start only 30 seconds after this class is first used.
	/// </summary>
	private static DateTime nextCheck = DateTime.Now.AddSeconds(30);

	private static SARandom random;


	public PangolinNotifications() {}

	public static void Service() {
		if (DateTime.Now > nextCheck) {
			App.Instance.StartProfiledCoroutine("RescheduleNotifications", RescheduleAll());
			// The next check is timed from when the coroutine starts, not from when it finishes.
			nextCheck = DateTime.Now.AddSeconds(30);
		}
	}

	public static IEnumerator RescheduleAll() {
		// Clearing first means a config that no longer qualifies is simply not re-added.
		Notifications.ClearLocalNotifications();


		yield return null;

		var notificationConfigs = GameConfigHandler.Instance.Data.LocalNotifications;
		for (int i = 0; i < notificationConfigs.Length; i++) {
			LocalNotificationConfig config = notificationConfigs[i];

			if (!Requirements.IsValid(config.requirement, App.Instance.Profile, null)) {
				continue;
			}

			DateTime? scheduledTime = null;

			switch (config.eventType) {
				case LocalNotificationType.Constant: {
					DateTime now = DateTime.UtcNow;
					// Measured from this pass, so while passes keep running the time keeps moving
					// forward. With offset 3600, it fires an hour after the last pass.
					scheduledTime = now.AddSeconds(config.offset);
					break;
				}
				case LocalNotificationType.Scheduled: {
					scheduledTime = DateUtils.UnixMsToDateTime(config.scheduleTimeMsecs);
					break;
				}
				case LocalNotificationType.KeyRecharge: {
					if (App.HasProfile) {
						DateTime rechargeAt = App.Instance.Profile.Resources.CalculateTimeKeysRecharged();
						rechargeAt = ServerTime.Instance.ServerToLocalTime(rechargeAt);
						// Only a recharge still in the future is scheduled, and the offset is
						// added after this check. A recharge 10 minutes away with offset 60 fires
						// at 11 minutes.
						if (rechargeAt.Ticks > DateTime.UtcNow.Ticks) {
							scheduledTime = rechargeAt.AddSeconds(config.offset);
						}
					}
					break;
				}
				case LocalNotificationType.JobRecharge: {
					if (App.HasProfile) {
						DateTime nextJobTime = App.Instance.Profile.Missions.CalculateTimeJobsRecharged();
						nextJobTime = ServerTime.Instance.ServerToLocalTime(nextJobTime);
						if (nextJobTime.Ticks > DateTime.UtcNow.Ticks) {
							scheduledTime = nextJobTime.AddSeconds(config.offset);
						}
					} 
					break;
				}

				case LocalNotificationType.ShopItemExpiry: {
					if (App.HasProfile) {
						DateTime nextExpiryTime = App.Instance.Profile.Shop.GetNextExpiryTime();
						// DateTime.MaxValue marks that no item expires. AddSeconds on it would
						// throw for a positive offset, so it is left as is.
						var notifyTime = nextExpiryTime < DateTime.MaxValue ? nextExpiryTime.AddSeconds(config.offset) : DateTime.MaxValue;
						// A negative offset can put the notify time in the past. For example, an
						// expiry in 30 minutes with offset -3600 lands in the else branch and
						// resets the stored offer time.
						if (notifyTime > DateTime.UtcNow && nextExpiryTime < DateTime.MaxValue) {
							scheduledTime = nextExpiryTime.AddSeconds(config.offset);
							App.Instance.Profile.Shop.SetNextOfferNotificationTime(scheduledTime.Value);
						}
						else {
							App.Instance.Profile.Shop.ResetNextOfferNotificationTime();
						}
					}
					break;
				}

				default:
					break;
			}

			if (scheduledTime.HasValue) {

				ScheduleNotification(config, scheduledTime.Value);
			}
		}
	}

	public static void ScheduleNotification(LocalNotificationConfig config, DateTime notificationTime) {
		if (random == null) {
			var seed = DateTime.UtcNow.Ticks;
			random = new SARandom((int) seed);
		}


		var notificationParameters = new NotificationParameters();
		notificationParameters.notificationTime = notificationTime;

		// Chooses among payloads whose own requirement passes. The result is null when none do,
		// and the config is then only logged.
		var payload = config.payloads.GetRandomElement(p => Requirements.IsValid(p.requirement, App.Instance.Profile, null));

		if (payload != null) {
			notificationParameters.androidBody = Lang.Tran(payload.androidBody);
			notificationParameters.androidTitle = Lang.Tran(payload.androidHeadline);
			notificationParameters.trackingName = config.id;

			notificationParameters.iosBody = Lang.Tran(payload.iosBody);
			notificationParameters.icon = payload.icon;
			// The payload icon fills both the icon and the image field.
			notificationParameters.image = payload.icon;
			notificationParameters.backgroundColour = StringUtils.GetColor32FromHexString(payload.backgroundColour);
			notificationParameters.actions = payload.actions;

			Notifications.EnqueueNotification(notificationParameters);
		}
		else {
			Logger.WarnCh("DeviceNotifications", "ScheduleNotification", notificationParameters, "no payload");
		}
	}
}
