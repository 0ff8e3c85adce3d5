/*
 * Holiday menu dialog that holds a holiday-mode lock while open and fills its flavour UI with the
 * holiday active at the current time. The lock is taken on enable and released when the dialog
 * closes or is destroyed.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui.holiday {
public class HolidayMenu : BaseDialog {
    [SerializeField] private HolidayFlavourUI flavour = default;
    private SALocker.LockToken holidayModeLock = null;

    protected override string AppViewName => "HolidayMenu";

    protected override void OnEnable() {
        base.OnEnable();

        var app = App.Instance;
        if (app) {
            // A new lock is taken only when none is held or the old one is released, so enabling
            // again does not take a second lock.
            if (this.holidayModeLock == null || this.holidayModeLock.IsReleased) {
                this.holidayModeLock = app.Holidays.LockInHolidayMode();
            }
        }
        // Without an App the current time comes from the UTC provider instead of the profile's
        // clock.
        var timeProvider = app != null ? app.Profile.Time : Util.UtcDateTimeProvider.Instance;
        var holiday = GameConfigHandler.Instance.GetHolidayAt(timeProvider.GetUtcNow());
        if (this.flavour && holiday != null) {
            this.flavour.Setup(holiday.flavour);
        }

        this.Closed += this.HandleClose;
    }

    private void HandleClose(unityui.SABaseDialog obj) {
        this.ReleaseHolidayLock();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        this.ReleaseHolidayLock();
    }

    private void ReleaseHolidayLock() {
        // The field is cleared after Release, so a close followed by a destroy releases the lock
        // only once.
        if (this.holidayModeLock != null) {
            this.holidayModeLock.Release();
            this.holidayModeLock = null;
        }
    }
}
}
