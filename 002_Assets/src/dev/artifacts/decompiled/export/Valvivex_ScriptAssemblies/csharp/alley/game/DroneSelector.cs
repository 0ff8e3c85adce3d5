/*
 * Fills a scrolling list with one item per entry of the configured drone database, using a
 * placeholder item for each null entry, and keeps a focused index in step with a snapping scroll
 * rect. Awake copies the database once and builds the list, and every later change to Slot tears
 * the items down and builds them again. Refresh subscribes the two handlers only after the items
 * exist, focuses the last entry and fires OnDroneFocused. DroneFocused then updates the name and
 * star labels, and page changes from the scroll rect move the focus and fire the event again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

public class DroneSelector : MonoBehaviour {
    public GameObject Content;

    public DroneItem DroneItemPrefab;

    public DroneItem NopeItemPrefab;

    public ScrollRectSnap ScrollRectSnap;

    public Text DroneName;

    public GameObject DroneStarRoot;

    public Text DroneStarCount;

    public RawImage Background;

    public float BackgroundAspect = 1.6202530956268311f;

    private int _Slot;

    /// <summary>
    /// Filled once in Awake; null entries are kept so that list indexes match scroll pages.
    /// </summary>
    private readonly List<DroneTemplate> Drones = new List<DroneTemplate>();

    /// <summary>
    /// Counts snaps so only the first Refresh passes false to SnapTo; every later one passes true.
    /// </summary>
    private int SnapCount = 0;

    public readonly Command<int> OnSlotChanged = new Command<int>();

    public readonly Command<int, DroneTemplate> OnDroneFocused = new Command<int, DroneTemplate>();

    public int FocusedDroneIdx { get; private set; }

    public DroneTemplate FocusedDrone => Drones[FocusedDroneIdx];

    public int Slot {
        get {
            return _Slot;
        }
        // Setting Slot, even to its current value, fires OnSlotChanged, which rebuilds the whole
        // list.
        set {
            _Slot = value;
            OnSlotChanged.Fire(value);
        }
    }

    protected void Awake() {
        Drones.AddRange(GameConfigHandler.Instance.Data.DroneDatabase);
        CleanUp();
        Refresh();
        OnSlotChanged.AddListener(onSlotChanged);
    }

    private void onSlotChanged(int slot) {
        CleanUp();
        Refresh();
    }

    /// <summary>
    /// Removing both handlers here pairs with the AddListener calls in Refresh, so each rebuild
    /// leaves exactly one subscription rather than stacking duplicates.
    /// </summary>
    private void CleanUp() {
        OnDroneFocused.RemoveListener(DroneFocused);
        ScrollRectSnap.OnPageChanged.RemoveListener(OnPageChanged);
        Content.DestroyChildren();
    }

    public void Refresh() {
        for (int i = 0; i < Drones.Count; i++) {
            DroneTemplate drone = Drones[i];
            if (drone == null) {
                DroneItem droneItem = UnityEngine.Object.Instantiate(NopeItemPrefab);
                droneItem.transform.SetParent(Content.transform, worldPositionStays: false);
                continue;
            }
            DroneItem droneItem2 = UnityEngine.Object.Instantiate(DroneItemPrefab);
            droneItem2.transform.SetParent(Content.transform, worldPositionStays: false);
            // A drone the player owns is initialised from its garage profile; any other drone
            // falls back to its template.
            DroneProfileTO drone2 = App.Instance.Profile.Garage.GetDrone(drone);
            if (drone2 == null) {
                droneItem2.Init(drone);
            }
            else {
                droneItem2.Init(drone2);
            }
        }
        OnDroneFocused.AddListener(DroneFocused);
        ScrollRectSnap.OnPageChanged.AddListener(OnPageChanged);
        // Focus starts on the last entry, so with 5 drones the index is 4.
        FocusedDroneIdx = Mathf.Max(0, Drones.Count - 1);
        ScrollRectSnap.Refresh(Drones.Count);
        ScrollRectSnap.SnapTo(FocusedDroneIdx, SnapCount++ > 0);
        if (Background != null) {
            float height = Background.rectTransform.rect.height;
            float width = Background.rectTransform.rect.width;
            float scaledWidth = BackgroundAspect * height;
            // With width 800, height 400 and the default aspect of about 1.62, scaledWidth is
            // about 648 and uvMargin = 0.5 × (800 / 648 − 1) ≈ 0.117.
            float uvMargin = 0.5f * (width / scaledWidth - 1f);
            Background.uvRect = new Rect(-uvMargin, 0f, 1f + uvMargin, 1f);
        }
        OnDroneFocused.Fire(Slot, FocusedDrone);
    }

    protected void OnDestroy() {
        OnDroneFocused.RemoveListener(DroneFocused);
        ScrollRectSnap.OnPageChanged.RemoveListener(OnPageChanged);
    }

    /// <summary>
    /// Both parameters are ignored; the labels are rebuilt from FocusedDrone. The star row shows
    /// only when the garage holds a profile for that drone, and it reads the first upgrade's stars.
    /// </summary>
    private void DroneFocused(int slot, DroneTemplate drone) {
        if (DroneName != null) {
            DroneName.text = ((FocusedDrone == null) ? Lang.Tran("EmptyDroneSlot") : Lang.Tran(FocusedDrone.name));
            DroneProfileTO drone2 = App.Instance.Profile.Garage.GetDrone(FocusedDrone);
            DroneStarRoot.SetActive(drone2 != null);
            if (drone2 != null) {
                DroneStarCount.text = drone2.Upgrades[0].stars.ToString();
            }
        }
    }

    private void OnPageChanged(int page) {
        // Pages outside the list, or the page already focused, are ignored, so the event fires
        // only on a real change.
        if (page >= 0 && page < Drones.Count && FocusedDroneIdx != page) {
            FocusedDroneIdx = page;
            OnDroneFocused.Fire(Slot, FocusedDrone);
        }
    }

    public void NextDrone() {
        ScrollRectSnap.SnapToNext();
    }

    public void PrevDrone() {
        ScrollRectSnap.SnapToPrevious();
    }
}
