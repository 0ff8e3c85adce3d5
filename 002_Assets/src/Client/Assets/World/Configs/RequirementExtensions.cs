using Logic.Requirements;
using pelvotro.pangolin.config;

namespace pangolin.Utility
{
    /// <summary>
    /// Requirement checks on the config templates that carry conditions and requirements.
    /// </summary>
    public static class RequirementExtensions
    {
        // A flow runs when the player's stats meet all its conditions and all its requirements hold.
        public static bool CheckRequirements(this OnboardingFlowTemplate flow, IPlayerProfile profile)
        {
            if (!profile.Stats.CheckConditions(flow.conditions))
                return false;

            return Requirements.AreValid(flow.requirements, profile, null);
        }
    }
}
