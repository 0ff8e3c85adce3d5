/*
 * Builds a set of logo tiles from the configured crew logos and keeps one of them selected. Awake
 * picks a random logo when none is selected yet, then spawns a tile per logo with
 * HandleLogoSelected as its click callback. A click updates every marker and raises LogoSelected.
 * SetSelectedLogo changes the selection by id without raising the event.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.ui.alliance;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.alliance
{
	public class AllianceLogoSelector : MonoBehaviour
	{
		[SerializeField]
		RectTransform crewLogosContainer;
		[SerializeField]
		AllianceLogo logoPrefab;

		readonly List<AllianceLogo> logoUis = new List<AllianceLogo>();


		/// <summary>
		/// Starts with an empty handler so it can be invoked with no subscribers and no null check.
		/// </summary>
		public event Action<CrewLogoConfig> LogoSelected = (CrewLogoConfig config) => {};

		/// <summary>
		/// Returns the logo currently selected on ux
		/// </summary>
		public CrewLogoConfig SelectedLogo {get; private set;}

        private void Awake()
        {
			var crewLogos = GameConfigHandler.Instance.Data.CrewLogos;
			if (logoPrefab && crewLogosContainer && crewLogos.Length > 0) 
			{
				logoUis.Clear();
				if (SelectedLogo == null)
				{
					// The int overload of Random.Range excludes the upper bound; with 5 logos the
					// index is 0 to 4.
					SelectedLogo = crewLogos[UnityEngine.Random.Range(0, crewLogos.Length)];
				}

				foreach (var crewLogo in crewLogos)
				{
					var nextLogo = Instantiate(logoPrefab);
					nextLogo.transform.SetParent(crewLogosContainer, false);
					nextLogo.Setup(crewLogo,crewLogo == SelectedLogo, HandleLogoSelected);
					logoUis.Add(nextLogo);
				}
			}
        }

		public void SetSelectedLogo(string logoId)
		{
			SelectedLogo = GameConfigHandler.Instance.Data.GetCrewLogoById(logoId);
			foreach (var ui in logoUis)
			{
				// Tiles are matched by id here, so an id absent from the config leaves every
				// marker off.
				ui.SetIsSelected(ui.Config.id == logoId);
			}
		}

		private void HandleLogoSelected(CrewLogoConfig selectedLogo)
		{
			SelectedLogo = selectedLogo;
			foreach (var ui in logoUis)
			{
				ui.SetIsSelected(ui.Config == selectedLogo);
			}
			LogoSelected(SelectedLogo);
		}
	}
}
