/*
 * Renders one reward tier: an optional chest icon, up to rewardUis.Length reward slots, a tint
 * from the tier's flavour colour and a place label. The index-based Setup looks up the tier and
 * its flavour in a holiday config and forwards them to the second Setup. That second Setup does
 * all the rendering and stores the tier for TierConfig. The place label uses a translation key
 * built from the rank range, with an English ordinal string as fallback.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using TorviNex.Linq;
using pangolin.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayTierRewards : MonoBehaviour
    {
        [SerializeField] private GameObject chestObject = null;
        [SerializeField] private Image chestIcon = null;
        [SerializeField] private Text tierPlaceText = null;

        [SerializeField] private RewardProxy[] rewardUis = null;
        [SerializeField] private Graphic[] tintables = null;

        private HolidayRewardTier tierConfig;
        public HolidayRewardTier TierConfig => tierConfig;

        public void Setup( HolidayConfig holidayConfig, int tierIndex )
        {
            // tierIndex is used directly as an array index into rewardTiers, so it must lie within
            // that array.
            HolidayRewardTier tierConfig = holidayConfig.mechanics.rewardTiers[tierIndex];
            HolidayRewardTierFlavour tierFlavour = holidayConfig.flavour.tiers.ElementAtClamped( tierIndex );

            Setup( tierConfig, tierFlavour );
        }

        public void Setup( HolidayRewardTier tierConfig, HolidayRewardTierFlavour flavour )
        {
            this.tierConfig = tierConfig;

            // The chest object is shown only for tiers that define a chest.
            GameObjectUtils.SetActiveIfExists( chestObject, tierConfig.chest != null );
            if( tierConfig.chest != null && chestIcon )
            {
                ResourceCache.LoadSpriteIntoImage( tierConfig.chest.GetChestResourceIcon( ), chestIcon );
            }

            // Slot i shows rewards[i]. Slots past the reward count are hidden, as are all slots
            // when rewards is null; for example, 3 slots with 2 rewards hide the third.
            for( int i = 0; i < rewardUis.Length; i++ )
            {
                var rewardUi = rewardUis[i];
                RewardTemplate rewardTemplate = ( tierConfig.rewards != null && i < tierConfig.rewards.Length )
                    ? tierConfig.rewards[i]
                    : null;

                GameObjectUtils.SetActiveIfExists( rewardUi, rewardTemplate != null );

                if( rewardTemplate != null )
                {
                    rewardUi.Set( rewardTemplate );
                }
            }

            if( flavour != null )
            {
                // flavour.colour is parsed as a hex code without the leading hash, and a value
                // that fails to parse leaves the tint unchanged. Only RGB is replaced; each
                // graphic keeps its own alpha.
                if( ColorUtility.TryParseHtmlString( '#' + flavour.colour, out Color colour ) )
                {
                    foreach( Graphic tintable in tintables )
                    {
                        Color curColor = tintable.color;
                        tintable.color = new Color( colour.r, colour.g, colour.b, curColor.a );
                    }
                }
            }

            if( tierPlaceText )
            {
                // Key example: rankTop 4 and rankBottom 10 give the key holiday-place-4-10, with
                // fallback 4th - 10th Place.
                tierPlaceText.text = Lang.Tran( "holiday-place-" + tierConfig.rankTop + "-" + tierConfig.rankBottom,
                    GetFallbackPlaceOrdinal( tierConfig ) );
            }
        }

        private static string GetFallbackPlaceOrdinal( HolidayRewardTier tierConfig )
        {
            // A single-rank tier such as 1 to 1 reads 1st Place.
            if( tierConfig.rankTop == tierConfig.rankBottom )
            {
                return GetOrdinalPlaceholder( tierConfig.rankTop ) + " Place";
            }

            return GetOrdinalPlaceholder( tierConfig.rankTop ) + " - " + GetOrdinalPlaceholder( tierConfig.rankBottom ) +
                   " Place";
        }

        private static string GetOrdinalPlaceholder( int num )
        {
            // Numbers ending in 11, 12 or 13 (mod 100) take th, so 112 gives 112th, while 22 gives
            // 22nd and 101 gives 101st.
            int lastTwoDigits = num % 100;
            if( lastTwoDigits >= 11 && lastTwoDigits <= 13 )
            {
                return num + "th";
            }

            switch( ( num % 10 ) )
            {
                case 1:
                    return num + "st";
                case 2:
                    return num + "nd";
                case 3:
                    return num + "rd";
                default:
                    return num + "th";
            }
        }
    }
}
