/*
 * Exposes a fixed set of PlayerPrefs-backed boolean device settings as production toggles under
 * "switches/", one per setting, each labelled with the setting's key.
 */
using pelvotro.pangolin;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuSwitches : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
            foreach (var capturedProp in new DeviceSettings.PlayerPrefsBool[]
            {
                DeviceSettings.KinesisFirehoseEnabled,
                DeviceSettings.AppsFlyerEnabled,
                DeviceSettings.IAP_ErrorBeforeServerConsumes,
                
                // simulate apple sandbox "ask to buy"
                DeviceSettings.SimulateAskToBuyInSandbox,

                DeviceSettings.IAP_ConsumePurchaseRetryOnce,
                DeviceSettings.IAP_ConsumePurchaseAlwaysRetry,
            })
            {
                
                // A local copy, so each closure holds its own setting.
                var prop = capturedProp;
                // Clicking flips Value through the setting's setter, and the second lambda lets
                // the console show the setting's current state.
                JBConsole.AddToggle("switches/" + prop.Key, () => prop.Value = !prop.Value, () => prop.Value);
            }
        }
    }
}
