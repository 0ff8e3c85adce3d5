/*
 * Shows a notice that alliances stay locked below a level taken from game config, and lists
 * recommended alliances beneath it. Init writes the level text, then starts an asynchronous lookup
 * of recommended alliances. On success, one AllianceInfo item is instantiated per result under the
 * recommended content. On failure, the error is logged on the "Alliance" channel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MovementEffects;
using JsonFx.Json;
using pelvotro.unityui;
using pelvotro.alliances.commands;
using pelvotro.pangolin.ui.alliance;
using pelvotro.pangolin.model;
using Pangolin = pelvotro.pangolin.model;
using pelvotro.pangolin.config;
using pelvotro.alliances;
using pelvotro.alliances.rpc;
using pelvotro.alliances.model;

namespace pelvotro.pangolin.ui.alliances
{
	public class AllianceLevelLockedDialog : BaseDialog 
	{
		[SerializeField]
		AllianceInfo allianceItemPrefab;	
		[SerializeField]
		Transform scrollViewContent;
		[SerializeField]
		Transform recomendedAlliancesContent;

		[SerializeField]
		Text lockedText;

		private void ShowLevel()
		{
			lockedText.text = "Alliances Locked\nUntil Level "+GameConfigHandler.Instance.Data.AllianceConfig.allianceMinimumLevel;
		}

		public override void Init (RootUI rootUI)
		{
			base.Init(rootUI);
			ShowLevel();
			@App.Instance.Profile.Alliance.StartFindRecommendedAlliances
			(
				(alliances)=>
				{
					HandleRecommendedAlliances(alliances);
				},
				(errorCode, message) => 
				{
					Logger.ErrorCh("Alliance", errorCode, message);
					return true;
				}
			);
		}

		protected void HandleRecommendedAlliances(Pangolin.Alliance[] alliances)
		{
			// If either serialized reference is unassigned, the results are dropped instead of
			// instantiated.
			if(allianceItemPrefab == null || recomendedAlliancesContent == null)
			{
				return;
			}
			for (int i = 0; i < alliances.Length; i++)
			{
				Pangolin.Alliance alliance = alliances[i];
				var listItem = Instantiate<AllianceInfo>(allianceItemPrefab);
				var itemTransform = listItem.GetComponent<Transform>();
				// Passing false for worldPositionStays keeps the prefab's local layout under the
				// new parent instead of preserving its world position.
				itemTransform.SetParent(recomendedAlliancesContent,false);
				listItem.Setup(alliance);


			}
		}
	}
}
