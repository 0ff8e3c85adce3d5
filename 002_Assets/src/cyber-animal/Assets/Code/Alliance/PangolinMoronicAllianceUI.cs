/*
 * Gives the alliance debug panel the player's clide and name from App.Instance.Profile, and runs
 * the panel's commands through the network game service.
 */
using System.Collections;
using pelvotro.rpc;
using UnityEngine;

namespace pelvotro.animal.alliances
{
    public class PangolinMoronicAllianceUI : MonoBehaviour, IMoronicAllianceUIGame
    {
        public string GetMyPlayerClide()
        {
            return App.Instance.Profile.ServerClide;
        }

        public string GetMyPlayerName()
        {
            return App.Instance.Profile.Name;
        }

        public void RunCommand(IAuditCommand command, System.Action onFinished)
        {
            StartCoroutine(RunCommandTask(command, onFinished));
        }

        private IEnumerator RunCommandTask(IAuditCommand command, System.Action onFinished)
        {
            // RPC commands are awaited through the service's coroutine before onFinished runs.
            // Other commands are only queued, and because that path has no yield, StartCoroutine
            // runs it to the end at once, so onFinished fires before RunCommand returns.
            IRpcCommand rpc = command as IRpcCommand;
            GameService service = App.Instance.Network.ConnectionProvider.GameService;

            if (rpc != null)
                yield return service.ExecuteCoroutine(rpc);
            else
                service.Queue(command);


            if (onFinished != null)
                onFinished();
        }
    }
}
