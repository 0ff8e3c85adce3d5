/*
 * Builds one HolidayTierRewards view per reward tier of a holiday inside a container. When
 * automatic is set and an app instance exists, Start follows the current holiday and rebuilds on
 * each holiday state change. When automatic is set but there is no app instance, Start builds once
 * from the last holiday in the game config. GetTierRewards returns the built list, building it
 * first when it is empty.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using TorviNex.Linq;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayRewardTiers : MonoBehaviour
    {
        [SerializeField] private HolidayTierRewards tierRewardsPrefab = null;
        [SerializeField] private GameObject tierRewardsContainer = null;

        /// <summary>
        /// Holds the instantiated tier views; Setup destroys and clears them before every rebuild.
        /// </summary>
        private readonly List<HolidayTierRewards> tierRewards = new List<HolidayTierRewards>( );

        /// <summary>
        /// When false, Start builds nothing, and the list stays empty until GetTierRewards is
        /// called.
        /// </summary>
        [SerializeField] private bool automatic = true;

        private void Start( )
        {
            if( !automatic )
            {
                return;
            }

            App app = App.Instance;
            if( app )
            {
                app.Bus.AddListener<HolidayStateChange>( HandleHolidayStateChange, gameObject );

                Refresh( );
            }
            else //tier rewards can be set up outside of app context - use latest available holiday config
            {
                Setup( GameConfigHandler.Instance.Data.holidays.Last( ) );
            }
        }

        public List<HolidayTierRewards> GetTierRewards( )
        {
            // An empty list triggers Refresh, which reads App.Instance.Profile, so this path
            // depends on a running app.
            if( tierRewards.Count == 0 )
            {
                Refresh( );
            }

            return tierRewards;
        }

        private void HandleHolidayStateChange( HolidayStateChange change )
        {
            Refresh( );
        }

        private void Refresh( )
        {
            HolidayConfig currentHoliday = App.Instance.Profile.Holidays.GetCurrentHoliday( );
            Setup( currentHoliday );
        }

        private void Setup( HolidayConfig holidayConfig )
        {
            foreach( HolidayTierRewards tierReward in tierRewards )
            {
                GameObjectUtils.Destroy( tierReward.gameObject );
            }

            tierRewards.Clear( );

            // A null holiday or null mechanics leaves the list empty, for example when no holiday
            // is current.
            if( holidayConfig != null && holidayConfig.mechanics != null )
            {
                for( int i = 0; i < holidayConfig.mechanics.rewardTiers.Length; i++ )
                {
                    HolidayRewardTier rewardTier = holidayConfig.mechanics.rewardTiers[i];
                    HolidayTierRewards tierReward =
                        Instantiate( tierRewardsPrefab, tierRewardsContainer.transform );
                    // Tier i pairs mechanics.rewardTiers[i] with the flavour entry that
                    // ElementAtClamped returns for the same index.
                    tierReward.Setup( rewardTier, holidayConfig.flavour.tiers.ElementAtClamped( i ) );

                    tierRewards.Add( tierReward );
                }
            }
        }
    }
}
