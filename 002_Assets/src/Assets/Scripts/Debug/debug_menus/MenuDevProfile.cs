/*
 * Debug menu for profile data whose test and production hooks are empty, so it adds no console
 * entries.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using Reward = pelvotro.pangolin.config.Reward;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    internal class MenuDevProfile : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
