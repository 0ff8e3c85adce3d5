/*
 * Keeps the ids of onboarding flows the player has finished as a string list, loaded from and
 * written back to UserProfileTO, and marks the owning profile dirty whenever a flow is added or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using pelvotro.pangolin.config;

namespace pelvotro.pangolin.model.profile
{
	public class PlayerOnboarding:IProfileComponent, IDisposable
	{

		private PlayerProfile profile;

		private List<string> completedOnboardingFlows = new List<string>();

		public PlayerOnboarding(PlayerProfile playerProfile) {
			profile = playerProfile;
		}

		public void Dispose() {
		}


		//Used when populating a profile from a UserProfileTO object
		public void PopulateFromTO(UserProfileTO userProfile) {
			completedOnboardingFlows = new List<string>(userProfile.CompletedOnboardingFlows);
		}

		//Used as a one way directional flow when preparing to send a copy off to the cloud, populates the TO with data.
		public void PopulateToTO(UserProfileTO userProfile) {
			userProfile.CompletedOnboardingFlows = completedOnboardingFlows.ToArray();
		}

		/// <summary>
		/// Repeat calls for a finished flow return early, so they neither add a duplicate nor dirty
		/// the profile.
		/// </summary>
		public void CompleteOnboardingFlow(OnboardingFlowTemplate onboardingFlow) {
			if(completedOnboardingFlows.Contains(onboardingFlow.id))
				return;

			completedOnboardingFlows.Add(onboardingFlow.id);

			profile.MarkDirty();
		}


		public void ForgetOnboardingFlow(OnboardingFlowTemplate onboardingFlowTemplate) {
			// List.Remove drops only the first matching id; the outcome is logged either way.
			var removed = completedOnboardingFlows.Remove(onboardingFlowTemplate.id);

			if (removed) {
				profile.MarkDirty();
			}

			Logger.InfoCh("Onboarding", removed ? "Forgot" : "Didn't know about", "onboarding flow", onboardingFlowTemplate.id);
		}

		public bool IsOnboardingFlowComplete(OnboardingFlowTemplate onboardingFlow) {
			return completedOnboardingFlows.Contains(onboardingFlow.id);
		}

		/// <summary>
		/// Calls compile away unless DEBUG is defined; the count is shown against the total flows
		/// in the global config, for example 3/7.
		/// </summary>
		[Conditional("DEBUG")]
		public void LogOnboardingProgress(string logCh) {
			var log = Logger.Start();
			log.Write("Onboarding log, completed ").Write(completedOnboardingFlows.Count).Write("/").Write(GameConfigHandler.Instance.GlobalConfig.onboardingFlows.Length).Write("flows");
			foreach (var id in completedOnboardingFlows) {
				log.Write("\n\t").Write(id);
			}
			Logger.Debug(log, logCh);
		}

	}
}
