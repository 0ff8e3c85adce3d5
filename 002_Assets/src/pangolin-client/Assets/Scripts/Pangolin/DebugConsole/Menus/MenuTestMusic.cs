/*
 * Registers three test-only debug console entries that set the music playback pitch to 0.5, 1 or 2
 * by finding the Audio/MUSIC object and calling SetPitch on its GroupComponent; the production
 * hook registers nothing.
 */
using UnityEngine;
using pelvotro.pangolin.config;
using DebugConsole;
using JsonFx.Json;
using pelvotro.eventbus;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.analytics;
using Fabric;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestMusic : IDebugMenu
    {
        #region Member methods
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            foreach (var speed in new[] {0.5f, 1f, 2f})
            {
                // Each lambda captures this copy, so every entry keeps its own speed value.
                var speedCaptured = speed;
                menu.Register("test/music/Speed " + speedCaptured, () => SetMusicSpeed(speedCaptured));
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
        #endregion Member methods

        #region Local methods
        private static void SetMusicSpeed(float speed)
        {
            GameObject music = GameObject.Find("Audio/MUSIC");
            GroupComponent component = music.GetComponent<GroupComponent>();
            component.SetPitch(speed);
        }
        #endregion Local methods
    }
}
