/*
 * Shows or hides configured objects by holiday state, where each switch lists the states in which
 * its object should be active. The state comes from the current holiday, or from the latest
 * holiday when none is current. It is recomputed at Start and on each holiday state change.
 */
using System;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using TorviNex.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayStateSwitcher : MonoBehaviour
    {
        [Serializable]
        internal struct HolidayStateSwitch
        {
            [SerializeField] internal GameObject obj;
            [SerializeField] internal HolidayState[] states;
        }

        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field name states load into switches.
        /// </summary>
        [FormerlySerializedAs( "states" )]
        [SerializeField]
        private HolidayStateSwitch[] switches = null;

        private void Start( )
        {
            if( App.Instance )
            {
                App.Instance.Bus.AddListener<HolidayStateChange>( HandleHolidayStateChange, gameObject );
            }

            Refresh( );
        }

        private void HandleHolidayStateChange( HolidayStateChange change )
        {
            Refresh( );
        }

        private void Refresh( )
        {
            App app = App.Instance;
            // Without an app instance, the objects keep the active state they were authored with.
            if( !app )
            {
                return;
            }

            PlayerProfile profile = app.Profile;
            IPlayerHolidays holidays = profile.Holidays;
            HolidayConfig holidayConfig = holidays.GetCurrentHoliday( ) ?? holidays.GetLatestHoliday( );
            HolidayState holidayState = holidays.GetHolidayState( holidayConfig, profile.Time.GetUtcNow( ) );

            foreach( var sw in switches )
            {
                // An object is active exactly when the state appears in its switch's list; for
                // example, an object listed for Visible and Running is hidden during Registration.
                GameObjectUtils.SetActiveIfExists( sw.obj, sw.states.Contains( holidayState ) );
            }
        }
    }
}
