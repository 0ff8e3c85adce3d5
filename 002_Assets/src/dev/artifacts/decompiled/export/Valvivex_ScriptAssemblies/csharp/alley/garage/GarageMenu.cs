/*
 * Garage dialog that Escape can close, named after its GameObject.
 */
using UnityEngine;

public class GarageMenu : BaseDialog {
    protected override bool CanCloseFromEscKey => true;

    protected override string AppViewName => base.gameObject.name;
}
