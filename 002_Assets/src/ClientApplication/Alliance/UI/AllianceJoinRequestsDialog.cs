/*
 * Fills a dialog with one member entry for each active membership request of an alliance, and
 * records whether the player acted on any of them. Setup resets both flags, clears entries spawned
 * earlier and hands the requests to ShowRequests. ShowRequests spawns the entries and subscribes
 * to each entry's accept and reject events. Those handlers set the public flags, which callers can
 * read later.
 */
using pelvotro.alliances;
using System.Linq;
using UnityEngine;
using pelvotro.alliances.rpc;
using pelvotro.pangolin.model;
using pelvotro.unityui;
using pelvotro.alliances.model;
using System.Collections.Generic;

namespace pelvotro.pangolin.ui.alliance
{
	public class AllianceJoinRequestsDialog : BaseDialog
	{
		[SerializeField]
		RectTransform contentContainer;
		[SerializeField]
		AllianceMemberInfo memberInfoPrefab;
		
		/// <summary>
		/// Set by both the accept handler and the reject handler; cleared again on each Setup.
		/// </summary>
		public bool processedAnyRequest;
		public bool acceptedSomeone;


		public void Setup(IAlliance alliance)
		{
			processedAnyRequest = false;
			acceptedSomeone = false;
			var requests = alliance.GetMembershipRequests().ToList();
			GameObjectUtils.DestroyChildren(contentContainer, false);
			ShowRequests(requests);
		}

		void ShowRequests(List<IAllianceMembershipRequest> requests)
		{
			// Filtering happens before numbering, so the number passed to each entry counts only
			// active requests; for example, the third active request gets 3.
			requests = requests.Where((request) => 
			{
				return request.State == AllianceMembershipRequestState.Active;
			}).ToList();

			for (int i = 0; i < requests.Count; i++)
			{
				var request = requests[i] as AllianceMembershipRequest;

				if(request == null)
				{
					continue;
				}

				var memberInfo = App.Instance.RootUI.AddPrefabToLayer(memberInfoPrefab, contentContainer);
				
				
				
				memberInfo.Setup(request, i+1);
				memberInfo.OnRequestAccepted += OnRequestAccepted;
				memberInfo.OnRequestRejected += OnRequestRejected;
			}
		}

		void OnRequestRejected(AllianceMemberInfo obj)
		{
			processedAnyRequest = true;
		}

		void OnRequestAccepted(AllianceMemberInfo obj)
		{
			processedAnyRequest = true;
			acceptedSomeone = true;
		}

	}
}
