/*
 * Checks whether a shop item's requirement holds for a player profile.
 */
using pelvotro.pangolin.config;

namespace Logic.Requirements
{
    internal interface IRequirementEvaluator
    {
        bool IsValid(IPlayerProfile profile, ShopItemTemplate shopItem);
    }
}
