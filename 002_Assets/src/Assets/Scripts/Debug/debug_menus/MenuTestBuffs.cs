using pelvotro.sharedlang;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestBuffs : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            foreach (var c in GameConfigHandler.Instance.Data.PlayerBuffTemplate)
            {
                var closureBuff = c;
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
