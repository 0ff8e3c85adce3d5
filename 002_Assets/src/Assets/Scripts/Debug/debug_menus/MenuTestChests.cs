/*
 * Adds a test-build item for every chest template that awards that chest to the profile. Items are
 * placed in submenus of 16, each labelled with a name-prefix range. Chests are sorted by id,
 * ignoring case, so the groups are alphabetical and each label matches the items under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pangolin;
using pelvotro.pangolin.DebugConsoleMenus;
using pelvotro.pangolin.config;
using pelvotro.sharedlang;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestChests : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            List<ChestTemplate> allChestsList = GameConfigHandler.Instance.Data.ChestDatabase.ToList();
            // The sort must come before GroupWithNamePrefix, because the labels come from the
            // first and last ids of each 16-item run.
            allChestsList.Sort((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.id, b.id));
            var chestGroupSize = 16;
            var chestPrevixes = DebugConsoleMenu.GroupWithNamePrefix(allChestsList, chestGroupSize, (c => c.id));
            // Does nothing when the chest is null. After awarding, it hides the console window.
            Action<ChestTemplate, bool> testAwardChestTemplate = (chestCaptured, userInitiated) => {
                if (chestCaptured != null)
                {
                    App.Instance.Profile.AwardChest(chestCaptured, "Debug", RewardTerminal.Cheat, false, userInitiated);
                    JBConsole.instance.Visible = false;
                }
            };
            Action<string, bool> testAwardChest = (chestId, userInitiated) => {
                var chest = GameConfigHandler.Instance.Data.GetChestDatabaseById(chestId);
                testAwardChestTemplate(chest, userInitiated);
            };
            for (var i = 0; i < allChestsList.Count; i++) 
            {
                ChestTemplate chestCaptured = allChestsList[i];
                // i / chestGroupSize picks the group label. For example, chest 20 gets label index
                // 1, which is the label built from items 16–31.
                menu.Register("test/chests/" + chestPrevixes[i / chestGroupSize] + "/" + chestCaptured.id, () => testAwardChestTemplate(chestCaptured, true));
                foreach(var reward in allChestsList[i].GetRewards())
                {
                    var rewardCaptured = reward;
                }
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
