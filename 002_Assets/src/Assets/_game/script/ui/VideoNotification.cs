using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
	/// <summary>
	/// The menu's notice of a video-ad offer: the offer's icon and the time left on it, shown as available only
	/// while an ad can be played (NotificationChecker decides).
	/// </summary>
	public class VideoNotification : MonoBehaviour
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private Text timerText;

		[SerializeField]
		private GameObject availableRoot;

		[SerializeField]
		private GameObject unavailableRoot;

		private VideoEntryTO videoEntry;
		private long endSecs;

		public void Set(VideoEntryTO videoEntry, int extraSecs)
		{
			this.videoEntry = videoEntry;
			endSecs = videoEntry != null ? videoEntry.UnixEventEndSecs + extraSecs : 0;

			var template = videoEntry != null ? GameConfigHandler.Instance.Data.GetVideoEventDatabaseById(videoEntry.ActiveEvent) : null;
			if (template != null)
			{
				ResourceCache.LoadSpriteIntoImage(template.Sprite, icon, ResourceCache.Scope.Scene);
			}
			SetTimer(GetTimeRemaining());
		}

		/// <summary>The time left on the offer; null when there is none or it has run out.</summary>
		public TimeSpan? GetTimeRemaining()
		{
			if (videoEntry == null || !videoEntry.HasTimer)
			{
				return null;
			}
			long secs = endSecs - ServerTime.Instance.GetCurrentTimeLongMs() / 1000;
			return secs > 0 ? TimeSpan.FromSeconds(secs) : (TimeSpan?)null;
		}

		public void SetTimer(TimeSpan? remaining)
		{
			if (timerText)
			{
				timerText.text = remaining.HasValue ? DateUtils.CreateFriendlyTimeSpanString(remaining.Value, string.Empty, false) : string.Empty;
			}
		}

		public void SetActive(bool available)
		{
			GameObjectUtils.SetActiveIfExists(availableRoot, available);
			GameObjectUtils.SetActiveIfExists(unavailableRoot, !available);
		}
	}
}
