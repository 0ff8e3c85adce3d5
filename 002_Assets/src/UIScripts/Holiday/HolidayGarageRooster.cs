/*
 * Keeps a rooster badge showing how many holiday garage upgrades can be done now. The count is
 * refreshed on enable, after each holiday vehicle upgrade, and when the holiday enters or leaves
 * the Running state.
 */
using DG.Tweening;
using UnityEngine;

namespace pelvotro.pangolin.ui.holiday {
public class HolidayGarageRooster : MonoBehaviour {
    [SerializeField] private RoosterSymbol rooster;

    void Start() {
        var bus = App.Instance.Bus;
        bus.AddListener<events.HolidayStateChange>(this.HandleHolidayStateChange, gameObject);

        var profile = App.Instance.Profile;
        profile.HolidayUpgrades.UpgradeBus.AddListener<events.VehicleUpgraded>(this.HandleVehicleUpgraded, gameObject);
    }


    void OnEnable() {
        this.Refresh();
    }

    private void HandleVehicleUpgraded(events.VehicleUpgraded obj) {
        this.Refresh();
    }

    private void HandleHolidayStateChange(events.HolidayStateChange change) {
        // Only transitions into or out of Running can change the count, so other state changes are
        // ignored.
        if (change.newState == model.HolidayState.Running ||
            change.oldState == model.HolidayState.Running) {
            this.Refresh();
        }
    }

    private void Refresh() {
        if (this.rooster) {
            var howMany = App.Instance.Profile.HolidayUpgrades.HowManyGarageUpgradesCanIDo();
            // Passes whether any upgrade is possible together with the count; a count of 0 passes
            // false.
            this.rooster.Setup(howMany > 0, howMany);
        }
    }

}
}
