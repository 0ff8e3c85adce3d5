/*
 * Lists upgrade items for one of three panel types: the focused vehicle's upgrades, all drones, or
 * the player's pickup upgrades plus transformation vehicles when the Transformations flag is on.
 * Each Set overload instantiates UpgradeItem prefabs under Content, links them to the shared
 * OnRefreshRequest command and gives each an Order, which the Refresh coroutine turns into sibling
 * order. Drone unlock and rank-up events are queued on the app's SequenceRunner, which scrolls to
 * each affected item and refreshes it before one general refresh fires. While that run is pending,
 * save-driven refreshes are skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.events;
using DG.Tweening;

public class UpgradePanel : MonoBehaviour
{
    public enum UpgradePanelTypes
    {
        Vehicles,
        Drones,
        Pickups
    }

    [SerializeField]
    private ShopItem loneShopItem;

    public UpgradeItem UpgradeItemPrefab;
    public Transform Content;
    public ScrollRect ScrollRect;
    public UpgradePanelTypes UpgradePanelType;
    public VehicleSelector VehicleSelector;
    public DroneSelector DroneSelector;
    public Pop Pop;
    /// <summary>
    /// Every item created by a Set overload registers with this command; it is fired after queued
    /// drone updates finish and on saves outside such a run.
    /// </summary>
    public readonly Command OnRefreshRequest = new Command();
    public readonly List<UpgradeItem> UpgradeItems = new List<UpgradeItem>();

    [System.Obsolete]
    public UnityEngine.UI.Text HelpLabel;

    [System.Obsolete]
    public Pop HelpPop;

    [Header("Drone Unlock Animation Options")]
    public float automaticScrollTime = .3f;
    public Ease automaticScrollEase = Ease.InOutSine;

    /// <summary>
    /// Drones whose items still await the scroll-and-refresh step; a drone is never added twice.
    /// </summary>
    private List<DroneTemplate> dronesRequiringDisplayUpdates = new List<DroneTemplate>();
    
    [SerializeField] private RoosterSymbol paintRooster;

    /// <summary>
    /// True from the moment drone updates are queued until they finish; it stops a second queue
    /// entry being added and holds back OnSave refreshes.
    /// </summary>
    private bool contentRefreshPaused;

    // ====================================================================
    //  APP STATE
    // ====================================================================

    private void Start()
    {
        // Only drone and vehicle panels add their own listeners here; every type gets the
        // SaveEvent listener below.
        switch (UpgradePanelType)
        {
            case UpgradePanelTypes.Drones:
                App.Instance.Bus.AddListener<DroneUnlockedEvent>(OnDroneUnlocked, gameObject);
                App.Instance.Bus.AddListener<DroneRankedUpEvent>(OnDroneRankedUp, gameObject);
                break;
            case UpgradePanelTypes.Vehicles:
                VehicleSelector.OnVehicleFocused.AddListener(Set);
                break;
        }

        if (loneShopItem)
        {
            PlayerShop shop = App.Instance.Profile.Shop;
            // The lone item shows the first active shop item flagged as a drone menu item, and is
            // hidden when there is none.
            var shopItem = shop.GetActiveShopItems().FirstOrDefault(s => s.IsDroneMenuItem);
            loneShopItem.gameObject.SetActive(shopItem != null);
            if (shopItem != null)
            {
                loneShopItem.Setup(shopItem, shop, "dronemenu");
            }
        }

        App.Instance.Bus.AddListener<SaveEvent>(OnSave, gameObject);
    }

    private void OnEnable()
    {
        // Rebuilds the list on each enable, one frame later.
        StartCoroutine(Refresh());
        if (paintRooster)
        {
            App.Instance.Bus.AddListener<SkinUnlockedEvent>(HandleSkinUnlocked, gameObject);
            SetupPaintRooster();
        }
    }
    
    private void SetupPaintRooster()
    {
        if (paintRooster)
        {
            // The rooster badge shows only when UnseenSkins has at least one entry, and carries
            // that count.
            int unseenSkins = App.Instance.Profile.Skins.UnseenSkins.Count();
            paintRooster.Setup(unseenSkins > 0, unseenSkins);
        }
    }

    private void HandleSkinUnlocked(SkinUnlockedEvent skinUnlockedEvent)
    {
        SetupPaintRooster();
    }

    private IEnumerator Refresh()
    {
        //  Wait for next frame, since other objects need 'start' to happen before we can refresh.
        yield return null;
        // Vehicle panels show the focused vehicle only; pickups panels append transformation
        // vehicles after the player upgrades by passing clear false, which keeps the player
        // upgrade items and skips a second Pop.
        switch (UpgradePanelType)
        {
            case UpgradePanelTypes.Vehicles:
                Set(VehicleSelector.FocusedVehicle);
                break;
            case UpgradePanelTypes.Drones:
                Set(GameConfigHandler.Instance.Data.DroneDatabase, clear: true);
                break;
            case UpgradePanelTypes.Pickups:
                Set(GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet, clear: true);
                if (FeatureFlags.Transformations)
                {
                    Set(GameConfigHandler.Instance.Data.TransformationVehicleDatabase, clear: false);
                }

                break;
        }

        //  Sort out the order of the upgrade items
        UpgradeItems.Sort((a, b) => a.Order.CompareTo(b.Order));
        // After the ascending sort, moving each item to the front from last to first leaves the
        // smallest Order on top. Example: Orders 0, 1, 2 are moved in turn 2, 1, 0, ending as 0,
        // 1, 2.
        for (int i = UpgradeItems.Count - 1; i >= 0; i--)
        {
            UpgradeItems[i].transform.SetAsFirstSibling();
        }
    }

    void OnDestroy()
    {
        switch (UpgradePanelType)
        {
            case UpgradePanelTypes.Vehicles:
                // Removes the focus listener added in Start.
                VehicleSelector.OnVehicleFocused.RemoveListener(Set);
                break;
        }
    }


    // ====================================================================
    //  GAME EVENTS
    // ====================================================================

    private void OnDroneUnlocked(DroneUnlockedEvent evt)
    {
        // Both drone events feed the same queue, so several changes are shown one after another.
        EnqueueContentUpdates(evt.DroneTemplate);
    }

    private void OnDroneRankedUp(DroneRankedUpEvent evt)
    {
        EnqueueContentUpdates(evt.DroneTemplate);
    }

    private void EnqueueContentUpdates(DroneTemplate drone)
    {
        if (drone != null && !dronesRequiringDisplayUpdates.Contains(drone))
        {
            dronesRequiringDisplayUpdates.Add(drone);
        }
        // A run is already queued or running; the drone added above is still handled by it, since
        // PerformContentUpdates re-reads the list count on each pass.
        if (contentRefreshPaused)
        {
            return;
        }

        contentRefreshPaused = true;
        App.Instance.SequenceRunner.QueueAppend(PerformContentUpdates);
    }

    private IEnumerator PerformContentUpdates()
    {
        // Count is re-read each pass, so drones queued while an earlier one is being shown are
        // handled in the same run.
        for (int i = 0; i < dronesRequiringDisplayUpdates.Count; i++)
        {
            DroneTemplate drone = dronesRequiringDisplayUpdates[i];
            yield return ShowDroneDisplayUpdate(drone);
        }

        // Only after every queued drone has been shown does the general refresh fire and the pause
        // lift, so OnSave refreshes resume afterwards.
        dronesRequiringDisplayUpdates.Clear();
        OnRefreshRequest.Fire();
        contentRefreshPaused = false;
    }

    private IEnumerator ShowDroneDisplayUpdate(DroneTemplate drone)
    {
        UpgradeItem upgradeItem = null;

        // The loop does not stop at a match, so when a drone has several upgrade items the last
        // one in the list is used.
        for (int i = 0; i < UpgradeItems.Count; i++)
        {
            if (UpgradeItems[i].DroneTemplate.id == drone.id)
            {
                upgradeItem = UpgradeItems[i];
            }
        }

        // No item for this drone: nothing to scroll to or refresh.
        if (upgradeItem == null)
        {
            yield break;
        }

        ScrollToItem(upgradeItem, automaticScrollTime);

        // Waits out the scroll tween plus 0.1 seconds so the item is refreshed once it is in view.
        yield return new WaitForSeconds(automaticScrollTime + 0.1f);

        upgradeItem.Refresh();

        // The upgrade effect plays only when the refreshed item's button type is Upgrade.
        if (upgradeItem.ButtonType == UpgradeItem.ButtonTypes.Upgrade)
        {
            upgradeItem.ShowUpgradeVfx();
        }
    }

    private void OnSave(pelvotro.pangolin.events.SaveEvent obj)
    {
        if (contentRefreshPaused)
        {
            return;
        }
        OnRefreshRequest.Fire();
    }

    // ====================================================================
    //  PUBLIC API
    // ====================================================================

    public void Set(VehicleTemplate vehicle)
    {
        // With no garage entry for the template, the whole panel is hidden instead of showing
        // upgrades.
        var vehicleUpgradeData = App.Instance.Profile.Garage.GetVehicleTO(vehicle);
        if (vehicleUpgradeData != null)
        {
            Set(vehicleUpgradeData);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void Set(pelvotro.pangolin.model.VehicleProfileTO vehicle)
    {
        gameObject.SetActive(true);

        ClearUpgradeItems();

        // Order is the index in the template's upgradeOptions, so items keep the config order.
        VehicleTemplate vehicleTemplate = GameConfigHandler.Instance.GetVehicleById(vehicle.Template);
        pelvotro.pangolin.config.UpgradeItem[] upgrades = vehicleTemplate.upgradeOptions;
        for (int i = 0; i < upgrades.Length; i++)
        {
            pelvotro.pangolin.config.UpgradeItem upgradeOption = upgrades[i];

            UpgradeItem newUpgrade = Instantiate(UpgradeItemPrefab, Content);
            newUpgrade.RegisterRefreshRequest(OnRefreshRequest);
            newUpgrade.Set(vehicle, upgradeOption);
            newUpgrade.Order = i;
            UpgradeItems.Add(newUpgrade);
        }

        // Showing a vehicle's upgrades also makes it the garage's current vehicle with a Real
        // operation.
        App.Instance.Profile.Garage.SetCurrentVehicle(vehicle, OpTypes.Real);
        if (Pop)
        {
            Pop.PopBegin(true);
        }
    }

    private void ClearUpgradeItems()
    {
        foreach (var upgradeItem in UpgradeItems)
        {
            if (upgradeItem)
            {
                upgradeItem.UnregisterHandlers();
                Destroy(upgradeItem.gameObject);
            }
        }
        UpgradeItems.Clear();
    }

    public void Set(VehicleTemplate[] vehicleUpgrades, bool clear = true)
    {
        gameObject.SetActive(true);
        // This overload never clears existing items; clear only decides whether Pop starts.
        foreach (VehicleTemplate vehicleTemplate in vehicleUpgrades)
        {
            pelvotro.pangolin.config.UpgradeItem[] upgrades = vehicleTemplate.upgradeOptions;
            for (int i = 0; i < upgrades.Length; i++)
            {
                pelvotro.pangolin.config.UpgradeItem upgradeOption = upgrades[i];
                UpgradeItem newUpgrade = Instantiate(UpgradeItemPrefab);
                newUpgrade.transform.SetParent(Content, false);
                newUpgrade.RegisterRefreshRequest(OnRefreshRequest);
                newUpgrade.Set(vehicleTemplate, upgradeOption);
                newUpgrade.Order = i;
                // Order starts as the option index but becomes the required player level when a
                // player level requirement is still missing. Example: option index 1 of a vehicle
                // needing level 12 gets Order 12, sorting after items with Order below 12.
                var requirementsMissing = App.Instance.Profile.Garage.CheckVehicleUnlockValidation(vehicleTemplate);
                if (requirementsMissing.Count > 0)
                {
                    var vehReq = requirementsMissing.Find(s => s is VehicleUnlockRequirementPlayerLevel);
                    if (vehReq != null)
                    {
                        newUpgrade.Order = (vehReq as VehicleUnlockRequirementPlayerLevel).level;
                    }
                }
                UpgradeItems.Add(newUpgrade);
            }
        }

        if (clear && Pop)
        {
            Pop.PopBegin(true);
        }
    }
    
    public void Set(DroneTemplate[] drones, bool clear = true)
    {
        gameObject.SetActive(true);

        if (clear)
        {
            ClearUpgradeItems();
        }

        // Drones the garage returns an entry for come first, then the rest, each group keeping the
        // database order.
        DroneTemplate[] unlocked = drones.FindAll(s => App.Instance.Profile.Garage.GetDrone(s) != null);
        DroneTemplate[] locked = drones.FindAll(s => !unlocked.Contains(s));

        List<DroneTemplate> sortedByLockedList = new List<DroneTemplate>();
        sortedByLockedList.AddRange(unlocked);
        sortedByLockedList.AddRange(locked);

        int order = 0;
        
        foreach (DroneTemplate drone in sortedByLockedList)
        {
            foreach (pelvotro.pangolin.config.UpgradeItem upgradeOption in drone.upgradeOptions)
            {
                UpgradeItem newUpgrade = Instantiate(UpgradeItemPrefab);
                newUpgrade.transform.SetParent(Content, false);
                newUpgrade.RegisterRefreshRequest(OnRefreshRequest);
                newUpgrade.Set(drone, upgradeOption);
                
                // One counter runs across all drones, so every item gets a distinct Order before
                // any level override.
                newUpgrade.Order = order++;
                var requirementsMissing = App.Instance.Profile.Garage.CheckDroneUnlockValidation(drone);
                if (requirementsMissing.Count > 0)
                {
                    var vehReq = requirementsMissing.Find(s => s is VehicleUnlockRequirementPlayerLevel);
                    if (vehReq != null)
                    {
                        newUpgrade.Order = (vehReq as VehicleUnlockRequirementPlayerLevel).level;
                    }
                }

                UpgradeItems.Add(newUpgrade);
            }
        }

        if (clear && Pop)
        {
            Pop.PopBegin(true);
        }
    }

    public void Set(PlayerUpgrades playerUpgrades, bool clear = true)
    {
        gameObject.SetActive(true);

        if (clear)
        {
            ClearUpgradeItems();
        }

        pelvotro.pangolin.config.UpgradeItem[] upgradeOptions = playerUpgrades.upgradeOptions;

        for (int i = 0; i < upgradeOptions.Length; i++)
        {
            pelvotro.pangolin.config.UpgradeItem upgradeOption = upgradeOptions[i];

            // Options tagged with another panel's category are skipped; i still advances, so Order
            // keeps the index in the full option array, with gaps.
            if ((upgradeOption.upgradeCategory == UpgradeCategoryType.Vehicles && UpgradePanelType != UpgradePanelTypes.Vehicles) ||
                (upgradeOption.upgradeCategory == UpgradeCategoryType.Drones && UpgradePanelType != UpgradePanelTypes.Drones) ||
                (upgradeOption.upgradeCategory == UpgradeCategoryType.Pickups && UpgradePanelType != UpgradePanelTypes.Pickups))
            {
                continue;
            }

            UpgradeItem newUpgrade = Instantiate(UpgradeItemPrefab);
            newUpgrade.transform.SetParent(Content, false);
            newUpgrade.RegisterRefreshRequest(OnRefreshRequest);
            newUpgrade.Set(upgradeOption);

            newUpgrade.Order = i;
            // Level requirements are checked against the global PlayerUpgradeSet for this option's
            // upgradeType, not against the playerUpgrades argument.
            var requirementsMissing = App.Instance.Profile.CheckUnlockValidation(GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet, upgradeOption.upgradeType);
            if (requirementsMissing.Count > 0)
            {
                var vehReq = requirementsMissing.Find(s => s is VehicleUnlockRequirementPlayerLevel);
                
                if (vehReq != null)
                {
                    newUpgrade.Order = (vehReq as VehicleUnlockRequirementPlayerLevel).level;
                }
            }
            UpgradeItems.Add(newUpgrade);
        }

        if (clear && Pop)
        {
            Pop.PopBegin(true);
        }
    }

    private void ScrollToItem(UpgradeItem item, float duration = 0)
    {
        RectTransform list = Content as RectTransform;
        RectTransform target = item.transform as RectTransform;
        RectTransform listMask = ScrollRect.viewport.transform as RectTransform;

        Vector3[] listCorners = new Vector3[4];
        list.GetWorldCorners(listCorners);
        Vector3[] targetCorners = new Vector3[4];
        target.GetWorldCorners(targetCorners);
        Vector3[] listMaskCorners = new Vector3[4];
        listMask.GetWorldCorners(listMaskCorners);

        // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so recttop holds
        // the content's bottom edge and rectbot its top edge; recttotal is the content height and
        // targetTop the item's bottom edge.
        float recttop = listCorners[0].y;
        float rectbot = listCorners[1].y;
        float recttotal = rectbot - recttop;
        float maskTotal = listMaskCorners[1].y - listMaskCorners[0].y;

        float targetTop = targetCorners[0].y;

        // Stops when the content or viewport height is zero or negative, which also keeps the
        // division below from dividing by zero.
        if (recttotal <= 0 || maskTotal <= 0)
        {
            return;
        }

        // Position of the item's bottom edge within the content, clamped to 0..1 to match
        // verticalNormalizedPosition, where 0 is the bottom. Example: content from y 0 to 1000
        // with the item's bottom at 250 gives 0.25.
        float normalizedPosY = Mathf.Clamp01((targetTop - recttop) / recttotal);
        if (duration == 0)
        {
            ScrollRect.verticalNormalizedPosition = normalizedPosY;
        }
        else
        {
            // With a duration the scroll position is tweened from its current value using
            // automaticScrollEase.
            DOTween.To(
                (x) => ScrollRect.verticalNormalizedPosition = x
                , ScrollRect.verticalNormalizedPosition, normalizedPosY, duration)
                .SetEase(automaticScrollEase);
        }
    }
}
