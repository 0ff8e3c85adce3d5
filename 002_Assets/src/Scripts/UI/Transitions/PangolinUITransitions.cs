/*
 * Extends the shared transition system with named wipe transitions loaded on demand from
 * Resources, plus a rotating set of loading screens from game config. LoadTransitions registers
 * either the configured loading screens or a single default wipe. ShowRandomTransition then picks
 * the holiday loading wipe in holiday mode, otherwise the next loading screen in turn, otherwise
 * the default.
 */
using System.Collections.Generic;
using pelvotro.unityui;
using pelvotro.pangolin.config;
using pelvotro.pangolin.Logic;
using UnityEngine;

namespace pelvotro.pangolin.ui.transitions
{
    public class PangolinUITransitions : SAUITransitions
    {
        public const string RecoveryTransitionName = "Transitions/WipeTransition_accountrecover";
        public const string HolidayTransitionName = "Transitions/WipeTransition_holiday";
        public const string HolidayLoadingTransitionName = "Transitions/WipeTransition_holidayloading";

        private List<string> randomTransitionNames = new List<string>();
        private int nextTransition;

        public bool HasLoadedTransition(string transitionName)
        {
            return GetPrefab(transitionName) != null;
        }

        public void EnsureRecoveryTransitionLoaded()
        {
            EnsureTransitionLoaded(RecoveryTransitionName);
        }
        
        public void EnsureHolidayLoadingTransitionLoaded()
        {
            EnsureTransitionLoaded(HolidayLoadingTransitionName);
        }

        public void EnsureHolidayTransitionLoaded()
        {
            EnsureTransitionLoaded(HolidayTransitionName);
        }

        /// <summary>
        /// Loads and registers the prefab only on the first call for each name, so repeated Ensure
        /// calls do no extra loading.
        /// </summary>
        private void EnsureTransitionLoaded(string transitionName)
        {
            if (!HasLoadedTransition(transitionName))
            {
                var asset = Resources.Load<GameObject>(transitionName);
                RegisterTransitionType(asset.GetComponent<SAUITransition>(), transitionName);
            }
        }

        /// <summary>
        /// The configured screens are used only when the feature flag is on and a loading screen
        /// config exists; otherwise one fixed wipe becomes the default. Each prefab is registered
        /// under its own Resources path.
        /// </summary>
        public void LoadTransitions(GameConfigHandler gameConfigHandler)
        {
            // Register the random transitions
            if (FeatureFlags.RandomLoadingScreens && gameConfigHandler.GlobalConfig.LoadingScreenConfig != null)
            {
                foreach (var loadingScreen in gameConfigHandler.GlobalConfig.LoadingScreenConfig.LoadingScreens)
                {
                    var asset = Resources.Load<GameObject>(loadingScreen.prefab);
                    RegisterRandomTransition(asset.GetComponent<SAUITransition>(), loadingScreen.prefab);
                }
            }
            else
            {
                var asset = Resources.Load<GameObject>("Transitions/WipeTransition_old");
                RegisterDefaultTransition(asset.GetComponent<SAUITransition>());
            }
        }

        public void RegisterRandomTransition(SAUITransition prefab, string transitionName)
        {
            randomTransitionNames.Add(transitionName);
            RegisterTransitionType(prefab, transitionName);
        }

        public SAUITransitionLock ShowRandomTransition()
        {
            SAUITransitionLock transition;
            // Holiday mode takes precedence and goes through App.Instance.Transitions, which loads
            // the holiday loading wipe on first use.
            if (App.Instance.Holidays.InHolidayMode)
            {
                App.Instance.Transitions.EnsureHolidayLoadingTransitionLoaded();
                transition = Show(HolidayLoadingTransitionName);
            }
            else if (randomTransitionNames.Count != 0 && FeatureFlags.RandomLoadingScreens)
            {
                // Clamping keeps the stored index within the current list.
                nextTransition = Mathf.Clamp(nextTransition, 0, randomTransitionNames.Count - 1);
                transition = Show(randomTransitionNames[nextTransition]);
                // Advances round-robin: with three screens, successive calls show indexes 0, 1, 2,
                // then 0 again.
                nextTransition = (nextTransition + 1) % randomTransitionNames.Count;
            }
            else
            {
                transition = Show();
            }
            
            return transition;
        }
    }
}
