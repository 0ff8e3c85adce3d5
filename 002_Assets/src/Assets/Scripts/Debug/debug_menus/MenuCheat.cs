/*
 * Debug menu for cheats that adds no console entries in either build, since neither hook registers
 * anything.
 */
namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuCheat : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            var quantities = new[] {1, 5, 10, 20, 50, 100};
            foreach (var packetSize in quantities)
            {
                var packetSizeCaptured = packetSize;

            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }

    }
}
