namespace pelvotro.pangolin.ui {
	using pelvotro.pangolin;
	using pelvotro.pangolin.config;
	using JsonFx.Json;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using UnityEngine.UI;

	/// <summary>
	/// Game news feed dialog.
	/// </summary>
	public class NewsDialog : BaseDialog {
		/// <summary>
		/// Set once in Setup; the call-to-action handlers and OnTransitionInComplete read it, so
		/// Setup must run before the dialog is shown.
		/// </summary>
		private NewsConfig newsConfig;

		[SerializeField] private Text titleText;
		[SerializeField] private Text bodyText;
		[SerializeField] private ButtonSymbol[] closeButtons;
		[SerializeField] private GameObject hasCtaRoot;
		[SerializeField] private GameObject hasNoCtaRoot;
		[SerializeField] private ButtonSymbol ctaButton;
		[SerializeField] private Image newsImage;
		[SerializeField] private AspectRatioFitter newsImageAspectRatioFitter;
		[SerializeField] private Image characterImage;
		[SerializeField] private VehicleDisplayUI vehicleDisplay;

		private const string PREF_LAST_SEEN = "NewsLastSeen";
		private const string PREF_SEEN_ID_TIMES = "NewsSeenIdTimes";
		/// <summary>
		/// 86,400,000 ms. Show and hide times at or below this are treated as unset, so a zero time
		/// puts no bound on the date range.
		/// </summary>
		private const int OneDayInMilliseconds = 1000 * 60 * 60 * 24;

		/// <summary>
		/// Check to see if we should show news.
		/// </summary>
		public static void Check() {
            // Queues at most one dialog per call. The primary config wins when its id differs from
            // the stored last-seen id; otherwise the first eligible autoShow entry from the list
            // is used.
            if (App.HasProfile) {
                var profile = App.Instance.Profile;
                NewsConfig newsConfig = GameConfigHandler.Instance.Data.NewsConfig;
                if (ShouldShowNewsConfig(newsConfig, profile)) {
                    // Check the per-config
                    string lastSeen = PlayerPrefs.GetString(PREF_LAST_SEEN, null);
                    if (newsConfig.id != lastSeen) {
                        // Show it if it hasn't been seen
                        App.Instance.SequenceRunner.QueueAppend(ShowTask, newsConfig);
                        // Return here so the list is not also searched and a second dialog is not
                        // queued.
                        return;
                    }
                }
                // Find news to show
                foreach (var news in GameConfigHandler.Instance.Data.NewsConfigs) {
                    if (news.autoShow && ShouldShowNewsConfig(news, profile)) {
                        // Show first one we find
                        App.Instance.SequenceRunner.QueueAppend(ShowTask, news);
                        // The first match in list order wins.
                        break;
                    }
                }
            }
		}

		/// <summary>
		/// Find news that should be shown as a notification.
		/// </summary>
		public static NewsConfig FindCurrentNotificationNews() {
			// Unlike Check, this does not test App.HasProfile. The profile is dereferenced once a
			// config passes the flag and date checks.
			var profile = App.Instance.Profile;
			NewsConfig newsConfig = GameConfigHandler.Instance.Data.NewsConfig;
			if (ShouldShowNewsConfigNotification(newsConfig, profile)) {
				// Check the per-config
				string lastSeen = PlayerPrefs.GetString(PREF_LAST_SEEN, null);
				if (newsConfig.id != lastSeen) {
					return newsConfig;
				}
			}
			// Find the last un-seen news log to show
			foreach (var news in GameConfigHandler.Instance.Data.NewsConfigs) {
				if (!IsNewsConfigSeen(news) && ShouldShowNewsConfigNotification(news, profile)) {
					return news;
				}
			}
			// When none are un-seen, find the last viewable news
			foreach (var news in GameConfigHandler.Instance.Data.NewsConfigs) {
				if (ShouldShowNewsConfigNotification(news, profile)) {
					return news;
				}
			}
			return null;
		}

		/// <summary>
		/// Tests if news should be shown.
		/// </summary>
		private static bool ShouldShowNewsConfigNotification(NewsConfig newsConfig, PlayerProfile profile) {
			if (newsConfig == null) {
				return false;
			}
			// Unlike ShouldShowNewsConfig, the seen state is not checked here.
			if (!newsConfig.showNotification) {
				return false;
			}
			// The hide time is inclusive, so the news is hidden from that moment on.
			if (newsConfig.HideDateMsecs > OneDayInMilliseconds && DateTime.UtcNow >= newsConfig.HideDate) {
				return false;
			}
			if (newsConfig.ShowDateMsecs > OneDayInMilliseconds && DateTime.UtcNow < newsConfig.ShowDate) {
				return false;
			}
			return profile.Stats.CheckConditions(newsConfig.conditions, PlayerStats.TestTypes.And);
		}

		/// <summary>
		/// Tests if news should be shown.
		/// </summary>
		private static bool ShouldShowNewsConfig(NewsConfig newsConfig, PlayerProfile profile) {
			if (newsConfig == null) {
				return false;
			}
			// Allow in a set date range
			if (newsConfig.HideDateMsecs > OneDayInMilliseconds && DateTime.UtcNow >= newsConfig.HideDate) {
				return false;
			}
			if (newsConfig.ShowDateMsecs > OneDayInMilliseconds && DateTime.UtcNow < newsConfig.ShowDate) {
				return false;
			}
			// Only show once
			if (IsNewsConfigSeen(newsConfig)) {
				return false;
			}
			// Check conditions
			return profile.Stats.CheckConditions(newsConfig.conditions, PlayerStats.TestTypes.And);
		}

		/// <summary>
		/// Returns if the config has been seen.
		/// </summary>
		public static bool IsNewsConfigSeen(NewsConfig config) {
			EnsureNewsConfigsSeen();
			// A config counts as seen only if the stored value equals its current ShowDateMsecs.
			// Changing the show date, for example from 1000 to 2000, makes the same id unseen
			// again.
			if (newsConfigsSeen.TryGetValue(config.id, out long seenTime)) {
				if (seenTime == config.ShowDateMsecs) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Marks the news config seen.
		/// </summary>
		private static void MarkNewsConfigSeen(NewsConfig config) {
			if (config != null) {
				EnsureNewsConfigsSeen();
				// Stores the config's show date, not the current time, to match IsNewsConfigSeen.
				newsConfigsSeen[config.id] = config.ShowDateMsecs;
				// The whole map is rewritten and saved on every mark.
				PlayerPrefs.SetString(PREF_SEEN_ID_TIMES, JsonWriter.Serialize(newsConfigsSeen));
				PlayerPrefs.Save();
			}
		}
		/// <summary>
		/// Lazy cache of id to show date. Null means it has not been loaded; ResetLastSeen sets it
		/// back to null to force a reload.
		/// </summary>
		private static Dictionary<string, long> newsConfigsSeen = null;
		/// <summary>
		/// Ensures the configs seen is loaded.
		/// </summary>
		private static void EnsureNewsConfigsSeen() {
			if (newsConfigsSeen == null) {
				string json = PlayerPrefs.GetString(PREF_SEEN_ID_TIMES, "{}");
				try {
					newsConfigsSeen = JsonReader.Deserialize<Dictionary<string, long>>(json);
				} catch (Exception ex) {
					Logger.ErrorCh("NewsFeed", -1, "Failed to parse", PREF_SEEN_ID_TIMES, json, ex);
				}
				// After a parse failure or a null result, an empty map is used, so all news reads
				// as unseen. The next mark then overwrites the stored value.
				if (newsConfigsSeen == null) {
					newsConfigsSeen = new Dictionary<string, long>();
				}
			}
		}

		/// <summary>
		/// Resets the last seen.
		/// </summary>
		public static void ResetLastSeen() {
			PlayerPrefs.DeleteKey(PREF_LAST_SEEN);
			PlayerPrefs.DeleteKey(PREF_SEEN_ID_TIMES);
			newsConfigsSeen = null;
		}

		/// <summary>
		/// Creates a sequence for showing a news dialog and waiting on its state.
		/// </summary>
		public static IEnumerator ShowTask(NewsConfig newsConfig) {
			var newsDialog = NewsDialog.Show(newsConfig);
			// Waits through the closing transition. A destroyed dialog compares false, which ends
			// the wait.
			while (newsDialog && (!newsDialog.IsClosed || newsDialog.IsTransitioning)) {
				yield return null;
			}
		}

		/// <summary>
		/// Shows the news dialog.
		/// </summary>
		public static NewsDialog Show(NewsConfig newsConfig) {
			string prefabPath = "UIPrefabs/NewsDialog";
			// A per-config prefab replaces the default Resources path. It must carry a NewsDialog
			// component.
			if (!string.IsNullOrEmpty(newsConfig.prefab)) {
				prefabPath = newsConfig.prefab;
			}
			var prefab = UnityEngine.Resources.Load<NewsDialog>(prefabPath);
			var newsDialog = App.Instance.RootUI.Dialogs.AddDialogPrefab(prefab);
			newsDialog.Setup(newsConfig);
			return newsDialog;
		}

		/// <summary>
		/// Setup the dialog.
		/// </summary>
		private void Setup(NewsConfig newsConfig) {
			this.newsConfig = newsConfig;
			// Each part is filled only when both the UI reference and the config value exist;
			// otherwise the prefab content stays.
			if (titleText && !string.IsNullOrEmpty(newsConfig.titleText_id)) {
				Lang.SetTran(titleText, newsConfig.titleText_id);
			}
			if (bodyText && !string.IsNullOrEmpty(newsConfig.bodyText_id)) {
				Lang.SetTran(bodyText, newsConfig.bodyText_id);
			}
			if (newsImage && !string.IsNullOrEmpty(newsConfig.backgroundImage)) {
				ResourceCache.LoadSpriteIntoImage(newsConfig.backgroundImage, newsImage, ResourceCache.Scope.Scene);
				// The aspect ratio is updated only if a sprite is present right after the load
				// call.
				if (newsImage.sprite && newsImageAspectRatioFitter) {
					// Set the image aspect ratio to the sprite
					var size = newsImage.sprite.bounds.size;
					// For example, bounds of 4 by 3 give an aspect ratio of 1.333.
					newsImageAspectRatioFitter.aspectRatio = size.x / size.y;
				}
			}
			if (characterImage && !string.IsNullOrEmpty(newsConfig.characterImage)) {
				ResourceCache.LoadSpriteIntoImage(newsConfig.characterImage, characterImage, ResourceCache.Scope.Scene);
			}
			foreach (var button in closeButtons) {
				if (button) {
					if (!string.IsNullOrEmpty(newsConfig.closeButtonText_id)) {
						button.TextId = newsConfig.closeButtonText_id;
					}
					button.SetOnClick(Close);
				}
			}
			if (vehicleDisplay) {
				vehicleDisplay.gameObject.SetActive(newsConfig.vehicleBodyDisplay != null);
				if (vehicleDisplay.gameObject.activeSelf) {
					vehicleDisplay.Set(newsConfig.vehicleBodyDisplay);
					// Lights start off and are turned on by the coroutine after 2 seconds.
					vehicleDisplay.LightsOff();
					StartCoroutine(ActivateVehicleLights());
				}
			}
			// Exactly one of the two roots is active, if both exist.
			GameObjectUtils.SetActiveIfExists(hasCtaRoot, HaveCallToAction());
			GameObjectUtils.SetActiveIfExists(hasNoCtaRoot, !HaveCallToAction());
			if (ctaButton) {
				ctaButton.SetOnClick(OnCallToAction);
			}
		}

		/// <summary>
		/// Activate the car lights.
		/// </summary>
		private IEnumerator ActivateVehicleLights() {
			yield return new WaitForSeconds(2.0f);
			// The dialog or the display may be destroyed during the wait.
			if (this && vehicleDisplay) {
				vehicleDisplay.LightsOn();
			}
		}

		/// <summary>
		/// Returns true if we have a callt to action, and false if not.
		/// </summary>
		private bool HaveCallToAction() {
			// Must stay in step with the branches in OnCallToAction.
			return newsConfig.missionsMenuCta || newsConfig.shopItemLink != null || !string.IsNullOrEmpty(newsConfig.externalLink_id);
		}

		/// <summary>
		/// Mark the dialog as viewed when transition in is completed.
		/// </summary>
		protected override void OnTransitionInComplete() {
			base.OnTransitionInComplete();
			// News is marked seen only after the transition in completes. A dialog removed earlier
			// stays unseen.
			MarkNewsConfigSeen(newsConfig);
		}

		/// <summary>
		/// Handle any call to action.
		/// </summary>
		private void OnCallToAction() {
			// Priority is missions, then shop, then external link. Only the first that applies
			// runs.
			if (newsConfig.missionsMenuCta) {
				Close();
				App.Instance.OpenMissionsMenu();
			} else if (newsConfig.shopItemLink != null) {
				Close();
				App.Instance.OpenShopWithItem(newsConfig.shopItemLink, "newsfeed_" + newsConfig.id);
			} else if (!string.IsNullOrEmpty(newsConfig.externalLink_id)) {
				// The link is a translation id with the player's clide substituted. This branch
				// leaves the dialog open.
				var url = Lang.Tran(newsConfig.externalLink_id, "clide", App.Instance.Profile.GetServerOrLocalClide());
				Application.OpenURL(url);
			}
		}
	}
}
