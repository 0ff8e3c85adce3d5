/*
 * Shows a countdown to the current holiday's next state change, plus a prefix naming the current
 * state. Update rewrites the countdown at most once per whole second of profile time. Holiday
 * state change events refresh both the prefix and the countdown at once. OnEnable refreshes only
 * the prefix, and the countdown follows from the next Update.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.holiday
{
    public class HolidayTimer : MonoBehaviour
    {
        [SerializeField] private Text holidayTimerText = null;
        [SerializeField] private Text timerPrefixLabel = null;

        /// <summary>
        /// Time of the last countdown write. It starts as default(DateTime), whose second count of
        /// zero differs from the present, so the first Update writes.
        /// </summary>
        private DateTime lastUpdate;

        private const int TicksPerSecond = 10000000; // 1000 milliseconds * 10 000 ticks per millisecond

        private void Start( )
        {
            if( App.Instance )
            {
                App.Instance.Bus.AddListener<HolidayStateChange>( HandleHolidayStateChange, gameObject );
            }
        }

        private void OnEnable( )
        {
            UpdateTimerLabelText( );
        }

        private void HandleHolidayStateChange( HolidayStateChange change )
        {
            // State changes refresh both texts at once instead of waiting for the next second
            // boundary; this handler reads App.Instance.Profile directly.
            UpdateTimerLabelText( );
            PlayerProfile profile = App.Instance.Profile;
            UpdateTimerText( profile.Time.GetUtcNow( ), profile );
        }

        private void UpdateTimerLabelText( )
        {
            if( timerPrefixLabel )
            {
                App app = App.Instance;
                if( !app )
                {
                    return;
                }

                PlayerProfile profile = app.Profile;
                if( profile == null )
                {
                    return;
                }

                HolidayConfig currentHoliday = profile.Holidays.GetCurrentHoliday( );
                // Unknown is used when no holiday is current, so the prefix key then ends in
                // unknown.
                HolidayState holidayState = HolidayState.Unknown;
                if( currentHoliday != null )
                {
                    holidayState = profile.Holidays.GetHolidayState( currentHoliday, profile.Time.GetUtcNow( ) );
                }

                timerPrefixLabel.text = GetStatusPrefixText( holidayState );
            }
        }

        private static string GetStatusPrefixText( HolidayState status )
        {
            HolidayState fallback = status + 1;
            // The key ends in the lowercased state name; for example, Running gives
            // holiday-timer-prefix-running.
            string translated = Lang.Tran( "holiday-timer-prefix-" + status.ToString( ).ToLower( ), fallback.ToString( ) );
            return translated;
        }

        private void Update( )
        {
            App app = App.Instance;
            if( !app )
            {
                return;
            }

            PlayerProfile profile = app.Profile;
            if( profile == null )
            {
                return;
            }

            if( holidayTimerText )
            {
                // Integer division by TicksPerSecond gives whole seconds, so 12.3 s and 12.9 s
                // both give 12, and frames within the same second return early.
                DateTime now = profile.Time.GetUtcNow( );
                //only update timer text when the second has changed
                if( now.Ticks / TicksPerSecond == lastUpdate.Ticks / TicksPerSecond )
                {
                    return;
                }

                UpdateTimerText( now, profile );
            }
        }

        private void UpdateTimerText( DateTime now, PlayerProfile profile )
        {
            // lastUpdate is set even when no holiday is current, in which case the text keeps its
            // previous value.
            lastUpdate = now;
            HolidayConfig currentHoliday = profile.Holidays.GetCurrentHoliday( );
            if( currentHoliday != null )
            {
                DateTime nextStateChangeTime = profile.Holidays.GetNextStateChangeTime( currentHoliday, now );
                // The countdown is the gap from now to the next state change, formatted by
                // DateUtils.CreateFriendlyTimeSpanString with an empty string argument.
                TimeSpan timeUntilNextStateChange = nextStateChangeTime - now;
                holidayTimerText.text =
                    DateUtils.CreateFriendlyTimeSpanString( timeUntilNextStateChange, string.Empty,
                        false );
            }
        }
    }
}
