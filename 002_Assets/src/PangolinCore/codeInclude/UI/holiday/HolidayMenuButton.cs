/*
 * Drives the holiday menu button's two badges, a rooster and a timer, from the state of the
 * current holiday, or of the latest holiday when none is current. Start subscribes to holiday
 * state changes and to reward-claim completion, then runs Refresh once. Each of these events
 * reruns the same Refresh, which recomputes both flags from scratch.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using UnityEngine;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayMenuButton : MonoBehaviour
    {
        [SerializeField] private GameObject rooster = null;
        [SerializeField] private GameObject timer = null;

        private void Start( )
        {
            App.Instance.Bus.AddListener<HolidayStateChange>( HandleHolidayStateChange, gameObject );
            App.Instance.Bus.AddListener<HolidayRewardsClaimDone>( HandleRewardsClaimDone, gameObject );

            Refresh( );
        }

        private void HandleRewardsClaimDone( HolidayRewardsClaimDone done )
        {
            Refresh( );
        }

        private void HandleHolidayStateChange( HolidayStateChange change )
        {
            Refresh( );
        }

        private void Refresh( )
        {
            IPlayerHolidays holidays = App.Instance.Profile.Holidays;
            // Falling back to the latest holiday keeps the state lookup working when no holiday is
            // current.
            HolidayConfig holidayConfig = holidays.GetCurrentHoliday( ) ?? holidays.GetLatestHoliday( );
            DateTime utcNow = App.Instance.Profile.Time.GetUtcNow( );
            HolidayState holidayState = holidays.GetHolidayState( holidayConfig, utcNow );

            bool showTimer = false;
            // The rooster starts from whether any holiday has rewards to claim right now. The
            // switch below can only add to this flag through |=, never clear it.
            bool showRooster = holidays.HaveHolidayToClaim( utcNow );
            // The timer shows only in Visible, Registration and Running. Every other state,
            // Unknown included, keeps both flags as computed above.
            switch( holidayState )
            {
                case HolidayState.Unknown:
                case HolidayState.Inactive:
                    break;
                case HolidayState.Visible:
                    showTimer = true;
                    break;
                case HolidayState.Registration:
                    showTimer = true;
                    // During registration the rooster also appears when the player is not
                    // registered; for example, nothing to claim plus unregistered gives true.
                    showRooster |= !holidays.IsRegisteredFor( holidayConfig );
                    break;
                case HolidayState.RegisteredAwaitingStart:
                    break;
                case HolidayState.RegistrationClosed:
                    break;
                case HolidayState.Running:
                    showTimer = true;
                    break;
                case HolidayState.CompleteProcessing:
                    break;
                case HolidayState.CompleteResults:
                    break;
            }

            // SetActive is called only when activeSelf differs from the wanted value, and a
            // missing reference is skipped.
            if( rooster && rooster.activeSelf != showRooster )
            {
                rooster.SetActive( showRooster );
            }

            if( timer && timer.activeSelf != showTimer )
            {
                timer.SetActive( showTimer );
            }
        }
    }
}
