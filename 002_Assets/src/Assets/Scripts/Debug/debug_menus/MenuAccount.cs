/*
 * Debug menu whose test and production hooks both register nothing.
 */
namespace pelvotro.pangolin.DebugConsoleMenus
{
    internal class MenuAccount : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
