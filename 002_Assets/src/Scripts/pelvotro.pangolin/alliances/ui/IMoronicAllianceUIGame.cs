using System;
using pelvotro.abilitysystem;
using pelvotro.gauntlet;
using pelvotro.moba;
using pelvotro.prefs;
using pelvotro.rpc;
using pelvotro.util;
using UnityEngine;

namespace pelvotro.animal.alliances
{
    public interface IMoronicAllianceUIGame {

        string GetMyPlayerClide();

        string GetMyPlayerName();

        void RunCommand(IAuditCommand command, Action onFinished);
    }
}
