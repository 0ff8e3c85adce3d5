/*
 * Debug menu for graphics whose test and production hooks register nothing.
 */
namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuDevGraphics : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
