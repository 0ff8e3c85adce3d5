/*
 * One selectable logo tile. Setup shows the config's sprite, sets the selection marker, and routes
 * clicks to the given callback with this tile's config.
 */
using System;
using pelvotro.alliances.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.alliance
{
	public class AllianceLogo : MonoBehaviour
	{

		[SerializeField]
		private Image logoImage;
		[SerializeField]
		private GameObject isSelectedObject;
		[SerializeField]
		private Button button;

		/// <summary>
		/// Read by the selector to match tiles against the chosen logo.
		/// </summary>
		public CrewLogoConfig Config {get;private set;}

		public void Setup(CrewLogoConfig config, bool isSelected, Action<CrewLogoConfig> logoSelected)
		{
			Config = config;
			if(logoImage)
			{
				logoImage.sprite = ResourceCache.Load<Sprite>(config.sprite,ResourceCache.Scope.Permanent);
			}

			SetIsSelected(isSelected);

			if(button)
			{
				// Clearing listeners first means a second Setup on the same tile replaces the
				// callback instead of adding another.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => {
					logoSelected(config);
				});
			}
		}

		public void SetIsSelected(bool isSelected)
		{
			if(isSelectedObject)
			{
				isSelectedObject.SetActive(isSelected);
			}
		}
	}
}
