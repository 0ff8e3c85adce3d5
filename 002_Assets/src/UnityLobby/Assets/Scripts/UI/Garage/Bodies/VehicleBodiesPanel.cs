/*
 * Fills a list with one VehicleBodyUI per body the player may fit, rebuilt on enable and on every
 * VehicleSelectedEvent from the app bus. The first entry gets a null config for the default body,
 * then unlocked bodies by ascending id, then locked bodies not flagged hiddenWhenLocked.
 */
using System;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.pangolin.UI.Garage
{
    public class VehicleBodiesPanel : MonoBehaviour
    {
        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private VehicleBodyUI itemPrefab;

        private void OnEnable()
        {
            Setup();
            // Subscribed only while enabled; OnDisable removes the same handler, so a disabled
            // panel does not rebuild.
            App.Instance.Bus.AddListener<VehicleSelectedEvent>(HandleVehicleSelected);
        }

        private void OnDisable()
        {
            App.Instance.Bus.RemoveListener<VehicleSelectedEvent>(HandleVehicleSelected);
        }

        private void HandleVehicleSelected(VehicleSelectedEvent vehicleSelectedEvent)
        {
            Setup();
        }

        private void Setup()
        {
            content.gameObject.DestroyChildren();
            
            VehicleBodyUI bodyUI = Instantiate(itemPrefab, content);
            PlayerProfile profile = App.Instance.Profile;            
            bodyUI.Setup(null, profile);
            
            VehicleBodyConfig[] configs = GameConfigHandler.Instance.Data.VehicleBodyConfigs;
            // Array.Sort reorders the config array itself in place. Example: ids 3, 1, 2 with 2
            // unlocked, 1 locked and 3 locked but hiddenWhenLocked give default, 2, 1.
            Array.Sort(configs, (a, b) => a.id.CompareTo(b.id));
            
            foreach (VehicleBodyConfig config in configs)
            {
                if (!profile.Bodies.IsBodyUnlocked(config))
                    continue;
                
                bodyUI = Instantiate(itemPrefab, content);
                bodyUI.Setup(config, profile);
            }
            
            foreach (VehicleBodyConfig config in configs)
            {
                // Second pass: only locked bodies remain, so they always come after every unlocked
                // one.
                if (config.hiddenWhenLocked || profile.Bodies.IsBodyUnlocked(config))
                    continue;
                
                bodyUI = Instantiate(itemPrefab, content);
                bodyUI.Setup(config, profile);
            }
        }
    }
}
