/*
 * A scene-load-persisted transition that only logs to the UI channel when it is enabled or
 * disabled.
 */
using pelvotro.unityui;

namespace pelvotro.pangolin.ui.transitions
{
    public class ConnectingTransition : SAUISceneLoadPersisted
    {
        private void OnDisable()
        {
            Logger.LogCh("UI", "ConnectingTransition.OnDisable");
        }

        private void OnEnable()
        {
            Logger.InfoCh("UI", "ConnectingTransition.OnEnable");
        }
    }
}
