/*
 * Debug menu for video ads that adds no console entries in either build.
 */
using pelvotro.pangolin.config;
using Reward = pelvotro.pangolin.config.Reward;
using pelvotro.sharedlang;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestAds : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            foreach (var e in GameConfigHandler.Instance.Data.VideoEventDatabase)
            {
                var videoEventCaptured = e;
            }

            var videoCh = "VideoAds";
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
