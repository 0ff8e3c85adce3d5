
/*
 * Debug menu for bundles whose test and production hooks register nothing.
 */
namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestBundles : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
