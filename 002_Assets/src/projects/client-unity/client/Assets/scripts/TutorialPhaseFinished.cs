namespace pelvotro.pangolin.events
{
	using config;

	/// <summary>A tutorial phase's dialog has closed.</summary>
	public struct TutorialPhaseFinished
	{
		public OnboardingFlowTemplate OnboardingFlowTemplate;
		public TutorialPhaseTemplate TutorialPhaseTemplate;
	}
}
