/*
 * Adds test-build items that unlock each vehicle body by name, plus one item that unlocks a batch
 * of random skins taken from chest rewards.
 */
using System.Collections.Generic;
using TorviNex.Linq;
using pelvotro.pangolin.config;
using pangolin;
using Reward = pelvotro.pangolin.config.Reward;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestBodies : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            var bodies = GameConfigHandler.Instance.Data.VehicleBodyConfigs;
            foreach (var c in bodies)
            {
                var bodyClosed = c;
                var bodyName = c.name_id;
                // The label uses name_id, while UnlockBody receives the captured config object
                // itself.
                menu.Register("test/bodies/" + bodyName, () => App.Instance.Profile.Bodies.UnlockBody(bodyClosed));
            }
            menu.Register("test/bodies/Unlock random skins", () => UnlockRandomSkins(10));
        }

        /// <summary>
        /// Shuffles copies of the chest list and of each chest's rewards, so the config data keeps
        /// its order, then unlocks each SkinReward it meets. The countdown is checked before it
        /// decrements, so a start of 10 unlocks 11 skins (at countdown 10 down to 0) before
        /// returning. It unlocks fewer when fewer skin rewards exist.
        /// </summary>
        private static void UnlockRandomSkins(int countdown)
        {
            var chests = new List<ChestTemplate>(GameConfigHandler.Instance.Data.ChestDatabase);
            chests.Shuffle();
            foreach (var chest in chests)
            {
                var rewards = new List<Reward>(chest.GetRewards());
                rewards.Shuffle();
                foreach (var reward in rewards)
                {
                    if (reward is SkinReward skinReward)
                    {
                        App.Instance.Profile.Skins.UnlockSkin(skinReward.Skin, true, OpTypes.Real);
                        if (countdown-- <= 0)
                            return;
                    }
                }
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
