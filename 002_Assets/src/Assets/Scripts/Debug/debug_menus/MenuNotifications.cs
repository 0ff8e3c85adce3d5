/*
 * Debug menu for notifications that adds no console entries in either build.
 */
namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuNotifications : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            foreach (var e in GameConfigHandler.Instance.Data.LocalNotifications)
            {
                var notificationCaptured = e;
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
