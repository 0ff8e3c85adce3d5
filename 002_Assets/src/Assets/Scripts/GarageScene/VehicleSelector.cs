/*
 * Builds a horizontally snapped garage carousel from the player vehicle database, sorted by level,
 * and tracks which vehicle is focused. Start creates one item per vehicle and picks the garage's
 * current vehicle as the first focus. It then snaps the scroll to that vehicle and fires
 * OnVehicleFocused once. After that, page changes reported by ScrollRectSnap move the focus and
 * fire the command again, and its listener here updates the name label and the previous and next
 * arrow objects. Vehicles and vehicleItems are parallel lists, so index i of one matches index i
 * of the other.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.ui.Garage;
using UnityEngine;
using UnityEngine.UI;

public class VehicleSelector : MonoBehaviour
{
    public GameObject Content;
    public VehicleItemContainer VehicleItemPrefab;
    public ScrollRectSnap ScrollRectSnap;
    public Text VehicleName;
    /// <summary>
    /// Width-to-height ratio of the background texture; Start uses it to work out how wide the
    /// texture would be at the background's current height.
    /// </summary>
    public float BackgroundAspect = 1.6202531f;
    public RawImage Background;

    /// <summary>
    /// Index into the sorted Vehicles list; it stays 0 when no vehicle matches the garage's current
    /// one.
    /// </summary>
    public int FocusedVehicleIdx { get; private set; }

    /// <summary>
    /// Needs Start to have filled Vehicles with at least one entry; otherwise the indexer throws.
    /// </summary>
    public VehicleTemplate FocusedVehicle { get { return Vehicles[FocusedVehicleIdx]; } }

    private List<VehicleTemplate> Vehicles;
    private List<VehicleItemContainer> vehicleItems = new List<VehicleItemContainer>();

    public GameObject nextRooster;
    public GameObject prevRooster;

    public readonly Command<VehicleTemplate> OnVehicleFocused = new Command<VehicleTemplate>();

    private void Start()
    {
        Vehicles = new List<VehicleTemplate>(GameConfigHandler.Instance.Data.PlayerVehicleDatabase);
        // List.Sort is not stable, so vehicles that share a level have no fixed order; carousel
        // page numbers are positions in this sorted list.
        Vehicles.Sort((v1, v2) => v1.level.CompareTo(v2.level));
        IPlayerGarage garage = App.Instance.Profile.Garage;

        for (int i = 0; i < Vehicles.Count; i++)
        {
            VehicleTemplate vehicle = Vehicles[i];
            
            // Search for index of the focused vehicle
            if (garage.CurrentVehicle != null && vehicle.id == garage.CurrentVehicle.Template)
            {
                FocusedVehicleIdx = i;
            }

            VehicleItemContainer itemContainer = Instantiate(VehicleItemPrefab);
            itemContainer.transform.SetParent(Content.transform, false);
            // A null transfer object means the garage holds no profile for this vehicle, so the
            // item is set up from the template alone.
            VehicleProfileTO vehicleTO = garage.GetVehicleTO(vehicle);
            if (vehicleTO == null)
            {
                itemContainer.Init(vehicle);
            }
            else
            {
                itemContainer.Init(vehicleTO);
            }

            vehicleItems.Add(itemContainer);
        }

        OnVehicleFocused.AddListener(VehicleFocused);

        ScrollRectSnap.OnPageChanged.AddListener(OnPageChanged);
        // Refresh gets the page count before SnapTo moves to the focused page.
        ScrollRectSnap.Refresh(Vehicles.Count);
        ScrollRectSnap.SnapTo(FocusedVehicleIdx, true);

        // Example: height 1000 with aspect 1.62 gives a texture width of 1620; a 1920-wide view
        // gives extraViewSpace of about 0.185, so the UV rect starts at -0.13 and spans about
        // 1.055 of the texture width.
        var backgroundHeight = Background.rectTransform.rect.height;
        var viewWidth = Background.rectTransform.rect.width;
        var bgWidth = BackgroundAspect * backgroundHeight;
        var constantOffset = -0.13f;
        var extraViewSpace = viewWidth / bgWidth - 1;

        Background.uvRect = new Rect(constantOffset, 0, 1 + constantOffset + extraViewSpace, 1);

        // Fired directly so the label and arrows are set on open; if the snap above reported the
        // same page, the equality check in OnPageChanged stops a second fire.
        OnVehicleFocused.Fire(FocusedVehicle);
    }

    private void RefreshSkins()
    {
        // Sets up every existing item again in place from the current garage data, relying on
        // vehicleItems matching Vehicles index for index.
        for (int i = 0; i < Vehicles.Count; i++)
        {
            VehicleTemplate vehicle = Vehicles[i];
            VehicleItemContainer itemContainer = vehicleItems[i];
            VehicleProfileTO vehicleTO = App.Instance.Profile.Garage.GetVehicleTO(vehicle);
            if (vehicleTO == null)
            {
                itemContainer.Init(vehicle);
            }
            else
            {
                itemContainer.Init(vehicleTO);
            }
        }
    }

    /// <summary>
    /// Removes the two listeners that Start added.
    /// </summary>
    private void OnDestroy()
    {
        OnVehicleFocused.RemoveListener(VehicleFocused);

        ScrollRectSnap.OnPageChanged.RemoveListener(OnPageChanged);
    }

    private void VehicleFocused(VehicleTemplate vehicle)
    {
        // The label comes from FocusedVehicle rather than the argument; both fires in this class
        // pass that same vehicle.
        VehicleName.text = Lang.Tran(FocusedVehicle.name);

        bool showPrevRooster = ShouldShowPrevRooster();

        bool showNextRooster = ShouldShowNextRooster();

        GameObjectUtils.SetActiveIfExists(prevRooster, showPrevRooster);
        GameObjectUtils.SetActiveIfExists(nextRooster, showNextRooster);
    }

    /// <summary>
    /// True when any vehicle before the focused index gets VehicleUnlockings.Complete from
    /// UnlockVehicle with OpTypes.Fake; the scan stops at the first match. Example: a focus at
    /// index 0 checks nothing and returns false.
    /// </summary>
    private bool ShouldShowPrevRooster()
    {
        bool showPrevRooster = false;
        IPlayerGarage garage = App.Instance.Profile.Garage;
        for (int i = 0; i < FocusedVehicleIdx; i++)
        {
            var vehicle = Vehicles[i];
            if (garage.UnlockVehicle(vehicle, OpTypes.Fake) == VehicleUnlockings.Complete)
            {
                showPrevRooster = true;
                break;
            }
        }

        return showPrevRooster;
    }
    
    /// <summary>
    /// Same test over the vehicles after the focused index; at the last index the loop runs zero
    /// times.
    /// </summary>
    private bool ShouldShowNextRooster()
    {
        bool showNextRooster = false;
        IPlayerGarage garage = App.Instance.Profile.Garage;
        for (int i = FocusedVehicleIdx+1; i < Vehicles.Count; i++)
        {
            var vehicle = Vehicles[i];
            if (garage.UnlockVehicle(vehicle, OpTypes.Fake) == VehicleUnlockings.Complete)
            {
                showNextRooster = true;
                break;
            }
        }

        return showNextRooster;
    }
    
    private void OnPageChanged(int page)
    {
        // Pages outside the list are ignored, and a repeated page does not fire again, so
        // listeners only hear real focus changes.
        if (page < 0 || page >= Vehicles.Count)
        {
            return;
        }
    
        if (FocusedVehicleIdx == page)
        {
            return;
        }

        FocusedVehicleIdx = page;

        OnVehicleFocused.Fire(FocusedVehicle);
    }

    /// <summary>
    /// Only moves the scroll; FocusedVehicleIdx changes only through OnPageChanged, not here.
    /// </summary>
    public void NextVehicle()
    {
        ScrollRectSnap.SnapToNext();
    }

    public void PrevVehicle()
    {
        ScrollRectSnap.SnapToPrevious();
    }
}
