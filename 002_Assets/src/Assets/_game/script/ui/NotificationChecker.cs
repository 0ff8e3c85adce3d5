/*
 * Alternates between a video-ad notification and a news notification, showing at most one at a
 * time. A coroutine started on enable checks every 5 seconds. When the active video entry is a
 * non-token event with a timer, the coroutine hides the news and hands control to
 * RunVideoNotification. That method updates the video notification every frame until no entry
 * remains or the entry changes to one that doesn't qualify; news is checked again after it
 * returns.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using System.Collections;
using UnityEngine;

namespace pelvotro.pangolin.ui
{
	public class NotificationChecker : MonoBehaviour
	{
		[SerializeField]
		private NewsNotification newsNotification;

		[SerializeField]
		private VideoNotification videoNotification;

		private void OnEnable()
		{
			StartCoroutine(RunCheck());
		}

		private IEnumerator RunCheck()
		{
			var profile = App.Instance.Profile;

			while (true)
			{
				if (videoNotification)
				{
					profile.Videos.CheckAllEventDurations();
					var activeEvent = profile.Videos.ActiveVideoEntry;
					var validNotification = activeEvent != null
							&& activeEvent.Event != VideoEventType.Token
							&& activeEvent.HasTimer;
					videoNotification.gameObject.SetActive(validNotification);
					if (validNotification)
					{
						GameObjectUtils.SetActiveIfExists(newsNotification, false);
						yield return RunVideoNotification(activeEvent, profile);
						videoNotification.gameObject.SetActive(false);
					}
				}

				if (newsNotification)
				{
					var newsModel = NewsDialog.FindCurrentNotificationNews();
					var showNews = newsModel != null;
					// Activation is toggled only on a change, but Set runs on every pass so the
					// shown item stays current; showing news also hides the video notification.
					if (showNews != newsNotification.gameObject.activeSelf)
					{
						newsNotification.gameObject.SetActive(showNews);
						if (showNews)
						{
							GameObjectUtils.SetActiveIfExists(videoNotification, false);
						}
					}
					newsNotification.Set(newsModel);
				}

				yield return new WaitForSeconds(5f);
			}
		}

		private IEnumerator RunVideoNotification(VideoEntryTO activeEvent, PlayerProfile profile)
		{
			Logger.LogCh("VideoAds", "ActiveEvent: ", activeEvent?.ActiveEvent ?? "[null]");
			var activeTemplate = activeEvent != null ?
					GameConfigHandler.Instance.Data.GetVideoEventDatabaseById(activeEvent.ActiveEvent) : null;
			videoNotification.Set(activeEvent, 0);
			while (profile.Videos.ActiveVideoEntry != null)
			{
				if (activeEvent != profile.Videos.ActiveVideoEntry)
				{
					activeEvent = profile.Videos.ActiveVideoEntry;
					if (activeEvent == null
							|| activeEvent.Event == VideoEventType.Token
							|| !activeEvent.HasTimer)
					{
						yield break;
					}
					activeTemplate = activeEvent != null ?
						GameConfigHandler.Instance.Data.GetVideoEventDatabaseById(activeEvent.ActiveEvent) : null;
					videoNotification.Set(activeEvent, 0);
				}

				if (activeEvent != null)
				{
					var active = true;
					// Active only when an ad of the template's kind, interstitial or rewarded
					// video, is available; the next line also requires the video state to be Idle.
					active &= activeTemplate.IsInterstitial && App.Instance.Ads.HasAdAvailable(AdsType.Interstitial)
						|| !activeTemplate.IsInterstitial && App.Instance.Ads.HasAdAvailable(AdsType.RewardedVideo);
					active &= profile.Videos.VideoState == PlayerAds.VideoStates.Idle;
					if (activeEvent.HasTimer)
					{
						var timer = videoNotification.GetTimeRemaining();
						if (timer != null)
						{
							videoNotification.SetTimer(timer);
						}
						else
						{
							// Event has expired...
							activeEvent = null;
							// Clearing activeEvent makes it differ from ActiveVideoEntry on the
							// next frame, so the loop re-reads the entry and either exits or sets
							// up the new one.
							profile.Videos.CheckAllEventDurations();
						}
					}

					if (activeEvent != null)
					{
						videoNotification.SetActive(active);
					}
				}

				yield return null;
			}
		}
	}
}
