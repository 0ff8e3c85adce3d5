/*
 * Game-side hooks for the alliance UI: player identity strings and running a command with a
 * completion callback.
 */
using System;
using pelvotro.prefs;
using pelvotro.rpc;
using UnityEngine;

namespace pelvotro.animal.alliances
{
    public interface IMoronicAllianceUIGame {

        string GetMyPlayerClide();

        string GetMyPlayerName();

        void RunCommand(IAuditCommand command, Action onFinished);
    }
}
