/*
 * Rebuilds a list of alliance entries. It clears the container, then spawns one info prefab per
 * alliance. Each alliance is handed to every IAllianceComponent on its spawned object, so an info
 * panel and a join button on the same prefab both receive it.
 */
using System.Collections;
using pelvotro.alliances;
using pelvotro.pangolin.model;
using Pangolin = pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace pelvotro.pangolin.ui.alliance
{	
	public class AllianceInfoList : MonoBehaviour
	{
		[SerializeField]
		AllianceInfo infoPrefab;
		[SerializeField]
		RectTransform infosContainer;
		
		public void Setup(IList<Pangolin.Alliance> alliances)
		{
			// Without a prefab, the container is not cleared either, so old entries remain.
			if (infoPrefab)
			{
				GameObjectUtils.DestroyChildren(infosContainer, false);

				foreach (var alliance in alliances)
				{
					var nextInfo = App.Instance.RootUI.AddPrefabToLayer(infoPrefab,infosContainer);					
					var allianceComponents = nextInfo.GetComponents<IAllianceComponent>();
					foreach (var component in allianceComponents)
					{
						component.SetupAlliance(alliance);
					}
				}
			}
		}
	}

}
