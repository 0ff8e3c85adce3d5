/*
 * Adds one test-build item per player buff template under "test/buffs/<Id>". Clicking an item
 * passes that template to the profile's AddBuff.
 */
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
                menu.Register("test/buffs/" + closureBuff.Id, () => App.Instance.Profile.Buffs.AddBuff(closureBuff));
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
