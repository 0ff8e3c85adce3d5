/*
 * Event value that pairs an onboarding flow with a tutorial phase, plus a Save flag.
 */
namespace pelvotro.pangolin.events
{
	using config;

	public struct TutorialPhaseEvent
	{
		public OnboardingFlowTemplate OnboardingFlowTemplate;
		public TutorialPhaseTemplate TutorialPhaseTemplate;
		public bool Save;
	}
}
