namespace pelvotro.pangolin.events
{
	using config;

	/// <summary>A tutorial phase's dialog is on screen.</summary>
	public struct TutorialPhaseShown
	{
		public OnboardingFlowTemplate OnboardingFlowTemplate;
		public TutorialPhaseTemplate TutorialPhaseTemplate;
	}
}
