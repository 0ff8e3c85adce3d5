using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui
{
	/// <summary>
	/// The menu's notice of news: the news' icon (its character or its background image) where and at the size the
	/// news config says; tapping it opens the news.
	/// </summary>
	public class NewsNotification : MonoBehaviour
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private ButtonSymbol button;

		private NewsConfig newsConfig;

		private void Start()
		{
			if (button)
			{
				button.SetOnClick(OpenNews);
			}
		}

		public void Set(NewsConfig newsConfig)
		{
			this.newsConfig = newsConfig;
			if (newsConfig != null && icon)
			{
				ResourceCache.LoadSpriteIntoImage(newsConfig.characterInIcon ? newsConfig.characterImage : newsConfig.backgroundImage, icon, ResourceCache.Scope.Scene);
				icon.rectTransform.anchoredPosition = new Vector2(newsConfig.iconPositionX, newsConfig.iconPositionY);
				icon.rectTransform.localScale = Vector3.one * newsConfig.iconScale;
			}
		}

		private void OpenNews()
		{
			if (newsConfig != null)
			{
				NewsDialog.Show(newsConfig);
			}
		}
	}
}
