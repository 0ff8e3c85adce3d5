/*
 * Builds the debug console's menu tree. Initialize makes every IDebugMenu in a fixed list add its
 * production and test entries through Register, which passes them to JBConsole.AddMenu.
 * Initialize, Register and RegisterMenus carry Conditional("JB_CONSOLE"), so calls to them are
 * dropped at compile time when that symbol is undefined, and then no menus appear.
 * GroupWithNamePrefix is a shared helper that makes labels for fixed-size groups of a sorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.DebugConsoleMenus;
using UnityEngine;

public class DebugConsoleMenu
{
    /// <summary>
    /// Menus register in this order, and each is created once per DebugConsoleMenu instance.
    /// </summary>
    private readonly IDebugMenu[] debugMenus = new IDebugMenu[]
    {
        new MenuConsole(),
        new MenuSwitches(),
        new MenuLoc(),
        new MenuAccount(),
        new MenuBugReport(),
        new MenuAppsFlyer(),
        new MenuNotifications(),
        new MenuCheat(),
        new MenuDevProfile(),
        new MenuDevNet(),
        new MenuDevLsof(),
        new MenuDevCounters(),
        new MenuDevGraphics(),
        new MenuTest(),
        new MenuTestAds(),
        new MenuTestBodies(),
        new MenuTestBuffs(),
        new MenuTestBundles(),
        new MenuTestChests(),
        new MenuTestEvents(),
        new MenuTestHoliday(),
        new MenuTestIap(),
        new MenuTestJobs(),
        new MenuTestMusic(),
        new MenuTestNews(),
        new MenuTestServerTime(),
        new MenuTestSpawnPickup(),
        new MenuTestTut(),
        new MenuTestVault(),
    };

    public static string LogCh = "DebugConsole";
    
    [System.Diagnostics.Conditional("JB_CONSOLE")]
    public void Initialize()
    {
        RegisterMenus();
    }

    [System.Diagnostics.Conditional("JB_CONSOLE")]
    internal void Register(string name, System.Action callback, params KeyCode[] keysCombo)
    { 
        JBConsole.AddMenu(name, callback);
    }

    [System.Diagnostics.Conditional("JB_CONSOLE")]
    void RegisterMenus()
    {
        foreach (var menu in debugMenus)
        {
            // For each menu, its production entries are added before its test entries.
            menu.RegisterProd(this);
            menu.RegisterTest(this);
        }
    }

    /// <summary>
    /// Returns one label per run of groupSize items, made from the first three characters of the
    /// run's first and last names. For example, 35 items in groups of 16 give 3 labels, for items
    /// 0–15, 16–31 and 32–34, and a run from "alpha" to "zebra" becomes "alp - zeb". An empty list
    /// gives an empty result, and groupSize must be positive.
    /// </summary>
    public static List<string> GroupWithNamePrefix<T>(IList<T> items, int groupSize, Func<T, string> getName)
    {
        var buckets = new List<string>();
        for (var i = 0; i < items.Count; i += groupSize)
        {
            var firstItemIndex = i / groupSize * groupSize;
            // Clamping to the list end lets a short final run still find a valid last item.
            var lastItemIndex = Mathf.Min(items.Count, firstItemIndex + groupSize) - 1;
            var firstName = getName(items[firstItemIndex]);
            if (firstName.Length > 3)
                firstName = firstName.Substring(0, 3);
            var lastName = getName(items[lastItemIndex]);
            if (lastName.Length > 3)
                lastName = lastName.Substring(0, 3);
            buckets.Add(firstName + " - " + lastName);
        }
        return buckets;
    }

}
