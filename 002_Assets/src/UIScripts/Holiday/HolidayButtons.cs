/*
 * Sets up the holiday screen's buttons. On Start, when an App exists, it shows the current
 * holiday's entry cost and a race cost of one participation ticket, and it wires the garage and
 * shop buttons to open their dialogs. HandleRegister and HandleRace pass straight through to the
 * app's holiday controller.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.holiday {
public class HolidayButtons : MonoBehaviour {
    [SerializeField] private ResourceSymbol registrationCost = default;
    [SerializeField] private ResourceSymbol raceCost = default;
    [SerializeField] private ButtonSymbol garageButton = default;
    [SerializeField] private ButtonSymbol holidayButton = default;

    void Start() {
        var app = App.Instance;
        // Without an App nothing is set up, including the button click handlers.
        if (!app) {
            return;
        }

        var currHol = app.Profile.Holidays.GetCurrentHoliday();
        // With no current holiday the cost symbols keep their prefab values, but the buttons are
        // still wired.
        if (currHol != null) {
            // Eh, hardcoded type... but that is fine
            if (registrationCost) {
                registrationCost.Set(currHol.mechanics.entryCost.type, currHol.mechanics.entryCost.amount);
            }
            if (raceCost) {
                raceCost.Set(ResourceType.HolidayParticipationTicket, 1);
            }
        }

        if (garageButton) {
            garageButton.SetOnClick(this.HandleOpenGarage);
        }
        if (holidayButton) {
            holidayButton.SetOnClick(this.HandleOpenShop);
        }
    }

    public void HandleRegister() {
        App.Instance.Holidays.StartHoliday();
    }

    public void HandleRace() {
        App.Instance.Holidays.StartRace();
    }

    public void HandleOpenGarage() {
        App.Instance.RootUI.AddDialogPrefab(Resources.Load<HolidayGarageMenu>("UIPrefabs/HolidayGarageMenu"));
    }

    public void HandleOpenShop() {
        var shop = App.Instance.RootUI.AddDialogPrefab(Resources.Load<ShopMenu>("UIPrefabs/ShopMenu"));
        // The traffic source records that the shop was opened from the holiday screen.
        shop.SetTrafficSource("holidayShop");
    }
}
}
