
/*
 * Adds a test-build menu item that logs the network layer's queued requests and then the requests
 * awaiting responses to the DebugConsole channel. Each list is preceded by a line giving its
 * count.
 */
namespace pelvotro.pangolin.DebugConsoleMenus
{
    internal class MenuDevNet : IDebugMenu
    {
        private static System.Action printNetworkRequests;

        private static System.Action resetBaseUrl;

        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            menu.Register("dev/net/Print network requests", PrintNetworkRequests);
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }

        /// <summary>
        /// Reads App.Instance.Network when the item is clicked, so the output shows the state at
        /// that moment, one log line per request.
        /// </summary>
        static void PrintNetworkRequests()
        {
            Logger.InfoCh(DebugConsoleMenu.LogCh, App.Instance.Network.NetworkRequests.Count, "queued network requests:");
            foreach (var request in App.Instance.Network.NetworkRequests)
                Logger.InfoCh(DebugConsoleMenu.LogCh, request);
            Logger.InfoCh(DebugConsoleMenu.LogCh, App.Instance.Network.AwaitingResponses.Count, "network requests awaiting responses:");
            foreach (var request in App.Instance.Network.AwaitingResponses)
                Logger.InfoCh(DebugConsoleMenu.LogCh, request);
        }
    }
}
