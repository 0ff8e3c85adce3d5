using Logic.Requirements;
using pelvotro.pangolin.config;

namespace pangolin.Utility
{
    /// <summary>
    /// Helpers on the config templates that need the running game: the loaded config, the player's profile.
    /// </summary>
    public static class TemplateExtensions
    {
        // The skin a vehicle comes with: its default skin, else the one its old skin id maps to (0: none).
        public static uint GetDefaultSkinId(this VehicleTemplate template)
        {
            if (template.defaultSkin != null)
                return template.defaultSkin.id;

            SkinConfig skin = GameConfigHandler.Instance.GetSkinConfigByOldId(template.defaultSkinOld);
            return skin != null ? skin.id : 0;
        }

        // A flow runs when the player's stats meet all its conditions and all its requirements hold.
        public static bool CheckRequirements(this OnboardingFlowTemplate flow, IPlayerProfile profile)
        {
            if (!profile.Stats.CheckConditions(flow.conditions))
                return false;

            return Requirements.AreValid(flow.requirements, profile, null);
        }
    }
}
