/*
 * Holiday garage dialog: Escape closes it, and its GameObject name is its view name.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui.holiday {
public class HolidayGarageMenu : BaseDialog {
    protected override bool CanCloseFromEscKey => true;
    protected override string AppViewName => this.gameObject.name;
}
}
