/*
 * Fills content with one VehicleBodyUI per body. It rebuilds the list from scratch when enabled
 * and on each VehicleSelectedEvent, and it listens for that event only while enabled.
 */
using UnityEngine;
using pelvotro.pangolin.events;
using System;
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.ui.Garage
{
	public class VehicleBodiesPanel : MonoBehaviour
	{
		[SerializeField] RectTransform content;
		[SerializeField] VehicleBodyUI itemPrefab;


		private void OnEnable()
		{
			Setup();
			App.Instance.Bus.AddListener<VehicleSelectedEvent>(HandleVehicleSelected);
		}

		private void OnDisable()
		{
			App.Instance.Bus.RemoveListener<VehicleSelectedEvent>(HandleVehicleSelected);
		}


		void HandleVehicleSelected(VehicleSelectedEvent vehicleSelectedEvent)
		{
			Setup();
		}


		void Setup()
		{
			content.gameObject.DestroyChildren();
			
			// The first entry gets a null config, which stands for the default body.
			var itemEntry = Instantiate(itemPrefab, content);
			var profile = App.Instance.Profile;
			itemEntry.Setup(null, profile);

			var bodyConfigs = GameConfigHandler.Instance.Data.VehicleBodyConfigs;
			// Sorting by id keeps both passes in id order, listing unlocked bodies first and then
			// locked ones not flagged hiddenWhenLocked.
			Array.Sort(bodyConfigs, (a, b) => a.id.CompareTo(b.id));
			foreach (var bodyConfig in bodyConfigs)
			{
				if (profile.Bodies.IsBodyUnlocked(bodyConfig))
				{
					itemEntry = Instantiate(itemPrefab, content);
					itemEntry.Setup(bodyConfig, profile);
				}
			}

			foreach (var bodyConfig in bodyConfigs)
			{
				if (!bodyConfig.hiddenWhenLocked && !profile.Bodies.IsBodyUnlocked(bodyConfig))
				{
					itemEntry = Instantiate(itemPrefab, content);
					itemEntry.Setup(bodyConfig, profile);
				}
			}
		}
	}
}
