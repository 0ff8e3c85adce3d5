/*
 * Drives one row of the upgrade panel from a config UpgradeItem plus an optional drone or vehicle
 * template. Each state question goes through TryBuy: Refresh calls it with a Fake op to pick
 * ButtonType, which then decides the level label, the cost and whether the button or the maxed
 * marker shows. A click calls it with a Real op and then refreshes. The target is chosen in the
 * same order everywhere: drone template, then vehicle template, then the player's item upgrades
 * from global config. A Set overload must run before Refresh does anything.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;
using PlayerItemUpgrades = pelvotro.pangolin.model.profile.PlayerItemUpgrades;

/// <summary>
/// One upgrade in the upgrade panel, of a vehicle, a drone or the player's pickups: its name, icon, level
/// and cost, and a button that unlocks or upgrades it, chosen by what the player can do next. A purchase the
/// player can't afford offers the shop. The panel's refresh request refreshes it.
/// </summary>
public class UpgradeItem : MonoBehaviour
{
    public enum ButtonTypes
    {
        Locked,
        Unlock,
        Upgrade,
        Maxed
    }

    public Text NameLabel;
    public Text DescriptionLabel;
    public Text LevelLabel;
    public Image Icon;
    public ResourceSymbol Cost;
    public ButtonSymbol Button;
    public GameObject MaxedRoot;
    public UIAnimSequence UpgradeVfx;

    public int Order { get; set; }

    public DroneTemplate DroneTemplate { get; private set; }

    public ButtonTypes ButtonType { get; private set; }

    private pelvotro.pangolin.config.UpgradeItem upgrade;
    private VehicleTemplate vehicleTemplate;
    private Command refreshRequest;

    /// <summary>
    /// Only the last command is remembered, so UnregisterHandlers must run before another is
    /// registered, or the earlier command keeps calling Refresh.
    /// </summary>
    public void RegisterRefreshRequest(Command request)
    {
        refreshRequest = request;
        refreshRequest.AddListener(Refresh);
    }

    public void UnregisterHandlers()
    {
        if (refreshRequest != null)
        {
            refreshRequest.RemoveListener(Refresh);
            refreshRequest = null;
        }
    }

    public void Set(VehicleProfileTO vehicle, pelvotro.pangolin.config.UpgradeItem upgrade)
    {
        // Resolves the vehicle's template from config by the profile's Template id.
        Set(GameConfigHandler.Instance.GetVehicleById(vehicle.Template), upgrade);
    }

    public void Set(VehicleTemplate vehicle, pelvotro.pangolin.config.UpgradeItem upgrade)
    {
        // No Set clears DroneTemplate, and the drone checks run first, so a row once set to a
        // drone stays a drone row.
        vehicleTemplate = vehicle;
        Setup(upgrade);
    }

    public void Set(DroneTemplate drone, pelvotro.pangolin.config.UpgradeItem upgrade)
    {
        DroneTemplate = drone;
        Setup(upgrade);
    }

    public void Set(pelvotro.pangolin.config.UpgradeItem upgrade)
    {
        Setup(upgrade);
    }

    public void ShowUpgradeVfx()
    {
        if (UpgradeVfx != null)
        {
            UpgradeVfx.OnTriggerSequence();
        }
    }

    public void Refresh()
    {
        if (upgrade == null)
        {
            return;
        }

        ButtonType = TryBuy(OpTypes.Fake);

        int level = GetLevel();
        if (LevelLabel)
        {
            LevelLabel.gameObject.SetActive(ButtonType == ButtonTypes.Upgrade || ButtonType == ButtonTypes.Maxed);
            // Levels show one-based, so a stored level of 0 reads as Level 1; the label appears
            // only for Upgrade or Maxed.
            LevelLabel.text = Lang.Tran("level-number", "Level", (level + 1).ToString());
        }

        // Locked and Maxed rows carry no cost, so the cost symbol hides; an Upgrade row with no
        // drone or vehicle profile also gets null here.
        Resource cost = ButtonType == ButtonTypes.Unlock ? upgrade.unlockCost : ButtonType == ButtonTypes.Upgrade ? GetUpgradeCost() : null;
        GameObjectUtils.SetActiveIfExists(Cost, cost != null);
        if (Cost && cost != null)
        {
            Cost.Set(cost.type, cost.amount);
        }

        // The button shows only when there is something to buy.
        GameObjectUtils.SetActiveIfExists(Button, ButtonType == ButtonTypes.Unlock || ButtonType == ButtonTypes.Upgrade);
        GameObjectUtils.SetActiveIfExists(MaxedRoot, ButtonType == ButtonTypes.Maxed);
    }

    private void Setup(pelvotro.pangolin.config.UpgradeItem upgrade)
    {
        this.upgrade = upgrade;

        if (NameLabel)
        {
            NameLabel.text = Lang.Tran(upgrade.locString);
        }
        if (DescriptionLabel)
        {
            DescriptionLabel.text = Lang.Tran(upgrade.locDesc);
        }
        // An empty icon name leaves whatever sprite the Image already has.
        if (Icon && !string.IsNullOrEmpty(upgrade.icon))
        {
            ResourceCache.LoadSpriteIntoImage(upgrade.icon, Icon);
        }
        if (Button)
        {
            Button.SetOnClick(OnButtonClicked);
        }

        Refresh();
    }

    private void OnButtonClicked()
    {
        // Uses the ButtonType from the last Refresh rather than a fresh check; for Locked or Maxed
        // the cost goes unused.
        Resource cost = ButtonType == ButtonTypes.Unlock ? upgrade.unlockCost : GetUpgradeCost();
        if (ButtonType == ButtonTypes.Unlock || ButtonType == ButtonTypes.Upgrade)
        {
            // A null cost skips the affordability check and goes straight to the real purchase.
            if (cost != null && !App.Instance.Profile.Resources.CanAfford(cost))
            {
                if (InsufficentFundsDialog.CanPromptPurchase(cost))
                {
                    // OnButtonClicked is handed to the purchase prompt as its callback; when no
                    // prompt can be offered, the click only refreshes.
                    InsufficentFundsDialog.DoPromptPurchase(cost, OnButtonClicked, null);
                }
            }
            else
            {
                TryBuy(OpTypes.Real);
            }
        }
        // Always refreshes, because after a Real op TryBuy's answer describes the step just taken
        // (a successful unlock still answers Unlock), not the next one.
        Refresh();
    }

    // Unlocks the upgrade, or upgrades it once unlocked (a Fake op only asks); answers what the button offers.
    private ButtonTypes TryBuy(OpTypes op)
    {
        PlayerProfile profile = App.Instance.Profile;
        UpgradeType type = upgrade.upgradeType;
        // Each branch asks about the unlock first. Only Error_UpgradeFeatureAlreadyUnlocked moves
        // on to the upgrade, so a Real click that unlocks does not also upgrade.
        if (DroneTemplate != null)
        {
            var unlock = profile.Garage.UnlockDroneUpgrade(DroneTemplate, type, op);
            if (unlock != PlayerGarage.UnlockDroneUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked)
            {
                // Success or can't-afford both mean the unlock is on offer, hence Unlock; every
                // other error means Locked.
                return unlock == PlayerGarage.UnlockDroneUpgradeResult.Success || unlock == PlayerGarage.UnlockDroneUpgradeResult.Error_CantAffordUnlock ? ButtonTypes.Unlock : ButtonTypes.Locked;
            }
            var result = profile.Garage.UpgradeDrone(DroneTemplate, type, op);
            // Max level wins; success or can't-afford mean Upgrade; any other error means Locked.
            return result == PlayerGarage.UpgradeDroneResult.Error_MaxLevelReached ? ButtonTypes.Maxed
                : result == PlayerGarage.UpgradeDroneResult.Success || result == PlayerGarage.UpgradeDroneResult.Error_CantAffordUpgrade ? ButtonTypes.Upgrade : ButtonTypes.Locked;
        }
        if (vehicleTemplate != null)
        {
            var unlock = profile.Garage.UnlockVehicleUpgrade(vehicleTemplate, type, op);
            if (unlock != PlayerGarage.UnlockVehicleUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked)
            {
                return unlock == PlayerGarage.UnlockVehicleUpgradeResult.Success || unlock == PlayerGarage.UnlockVehicleUpgradeResult.Error_CantAffordUnlock ? ButtonTypes.Unlock : ButtonTypes.Locked;
            }
            var result = profile.Garage.UpgradeVehicle(vehicleTemplate, type, op);
            return result == PlayerGarage.UpgradeVehicleResult.Error_MaxLevelReached ? ButtonTypes.Maxed
                : result == PlayerGarage.UpgradeVehicleResult.Success || result == PlayerGarage.UpgradeVehicleResult.Error_CantAffordUpgrade ? ButtonTypes.Upgrade : ButtonTypes.Locked;
        }

        // With neither a drone nor a vehicle set, the row is a player item upgrade from the global
        // config's set.
        PlayerUpgrades upgrades = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;
        var unlockItem = profile.ItemUpgrades.UnlockUpgrade(upgrades, type, op);
        if (unlockItem != PlayerItemUpgrades.UnlockUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked)
        {
            return unlockItem == PlayerItemUpgrades.UnlockUpgradeResult.Success || unlockItem == PlayerItemUpgrades.UnlockUpgradeResult.Error_CantAffordUnlock ? ButtonTypes.Unlock : ButtonTypes.Locked;
        }
        var itemResult = profile.ItemUpgrades.Upgrade(upgrades, type, op);
        return itemResult == PlayerItemUpgrades.UpgradeResult.Error_MaxLevelReached ? ButtonTypes.Maxed
            : itemResult == PlayerItemUpgrades.UpgradeResult.Success || itemResult == PlayerItemUpgrades.UpgradeResult.Error_CantAffordUpgrade ? ButtonTypes.Upgrade : ButtonTypes.Locked;
    }

    private int GetLevel()
    {
        PlayerProfile profile = App.Instance.Profile;
        if (DroneTemplate != null)
        {
            DroneProfileTO drone = profile.Garage.GetDrone(DroneTemplate);
            // With no drone profile for the template the level reads 0.
            return drone != null ? profile.Garage.GetUpgradeLevel(drone, upgrade.upgradeType) : 0;
        }
        if (vehicleTemplate != null)
        {
            VehicleProfileTO vehicle = profile.Garage.GetVehicleTO(vehicleTemplate);
            return vehicle != null ? profile.Garage.GetUpgradeLevel(vehicle, upgrade.upgradeType) : 0;
        }
        return profile.ItemUpgrades.GetUpgradeLevel(upgrade.upgradeType);
    }

    private Resource GetUpgradeCost()
    {
        PlayerProfile profile = App.Instance.Profile;
        if (DroneTemplate != null)
        {
            DroneProfileTO drone = profile.Garage.GetDrone(DroneTemplate);
            // A null here hides the cost in Refresh and skips the affordability check on click.
            return drone != null ? profile.Garage.GetUpgradeCost(drone, upgrade.upgradeType) : null;
        }
        if (vehicleTemplate != null)
        {
            VehicleProfileTO vehicle = profile.Garage.GetVehicleTO(vehicleTemplate);
            return vehicle != null ? profile.Garage.GetUpgradeCost(vehicle, upgrade.upgradeType) : null;
        }
        return profile.ItemUpgrades.GetUpgradeCost(GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet, upgrade.upgradeType);
    }
}
