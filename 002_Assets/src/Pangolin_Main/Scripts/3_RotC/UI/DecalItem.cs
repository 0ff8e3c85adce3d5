/*
 * Shows one decal choice for a vehicle. Setup records the livery slot, using None when no livery
 * is given, shows the background tied to that slot and loads the icon from the vehicle's matching
 * livery definition. SetState then shows the root for the chosen display state and hides the other
 * three.
 */
using System;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class DecalItem : MonoBehaviour
{
    public enum State
    {
        Locked,
        AvailableSuggested,
        AvailableBackground,
        Selected
    }
    [Serializable]
    internal class DecalBackground
    {
        [SerializeField]
        internal LiverySlot slot;
        [SerializeField]
        internal GameObject background;
    }
    [SerializeField]
    private GameObject selectedRoot;
    [SerializeField]
    private GameObject availableSuggestedRoot;
    [SerializeField]
    private GameObject availableBackgroundRoot;
    [SerializeField]
    private GameObject lockedRoot;
    [SerializeField]
    private Image icon;
    public ButtonSymbol Button;
    [SerializeField]
    private DecalBackground[] decalBackgrounds;

    public LiverySlot Livery { get; private set; }

    public void Setup(VehicleTemplate vehicleTemplate, VehicleLiveryTemplate livery)
    {
        Livery = livery != null ? livery.slot : LiverySlot.None;

        if (decalBackgrounds != null)
        {
            // All non-matching backgrounds are turned off before any matching one is turned on, so
            // a GameObject shared by several entries ends up active if any of those entries
            // matches.
            foreach (var bg in decalBackgrounds)
            {
                if (bg.slot != Livery)
                {
                    GameObjectUtils.SetActiveIfExists(bg.background, false);
                }
            }
            foreach (var bg in decalBackgrounds)
            {
                if (bg.slot == Livery)
                {
                    GameObjectUtils.SetActiveIfExists(bg.background, true);
                }
            }
        }

        var liveryDef = vehicleTemplate.liveries.Find(l => l.slot == Livery);
        // With no definition or no icon name, the image keeps the sprite it already had.
        if (icon && liveryDef != null && !String.IsNullOrEmpty(liveryDef.icon))
        {
            ResourceCache.LoadSpriteIntoImage(liveryDef.icon, icon);
        }
    }

    public void SetState(State state)
    {
        GameObjectUtils.SetActiveIfExists(selectedRoot, state == State.Selected);
        GameObjectUtils.SetActiveIfExists(availableBackgroundRoot, state == State.AvailableBackground);
        GameObjectUtils.SetActiveIfExists(availableSuggestedRoot, state == State.AvailableSuggested);
        GameObjectUtils.SetActiveIfExists(lockedRoot, state == State.Locked);
    }
}
