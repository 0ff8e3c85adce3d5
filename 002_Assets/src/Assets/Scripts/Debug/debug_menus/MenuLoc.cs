
/*
 * Adds one production toggle per configured language under "loc/". Choosing a toggle calls
 * DeviceSettings.SetLanguage, and a toggle shows as on while its id matches the current language.
 */
namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuLoc : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
            foreach (var lang in LangConfigHandler.Instance.Data.languages)
            {
                // A copy per iteration, so each lambda keeps its own language.
                var currentLang = lang;
                JBConsole.AddToggle("loc/" + currentLang.id, () => DeviceSettings.SetLanguage(currentLang.id), () => DeviceSettings.Language == currentLang.id);
            }
        }
    }
}
