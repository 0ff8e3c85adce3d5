/*
 * Switches between an unregistered object and a registered object, according to whether the player
 * is registered for the current holiday. It refreshes at Start and on every holiday state change.
 */
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using UnityEngine;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayRegisteredStateSwitcher : MonoBehaviour
    {
        [SerializeField] private GameObject unregistered = null;
        [SerializeField] private GameObject registered = null;

        private void Start( )
        {
            App.Instance.Bus.AddListener<HolidayStateChange>( HandleHolidayStateChange, gameObject );

            Refresh( );
        }

        private void HandleHolidayStateChange( HolidayStateChange change )
        {
            Refresh( );
        }

        private void Refresh( )
        {
            IPlayerHolidays holidays = App.Instance.Profile.Holidays;
            var activeHoliday = holidays.GetCurrentHoliday( );
            // With no current holiday, neither object is touched, so both keep whatever active
            // state they had before.
            if( activeHoliday != null )
            {
                var isRegistered = holidays.IsRegisteredFor( activeHoliday );
                GameObjectUtils.SetActiveIfExists( unregistered, !isRegistered );
                GameObjectUtils.SetActiveIfExists( registered, isRegistered );
            }
        }
    }
}
