/*
 * Main menu dialog that keeps the alert symbols (roosters) next to its buttons up to date and
 * opens the other menus when buttons are pressed. Rooster state comes from calling unlock and
 * upgrade methods on the profile and garage with OpTypes.Fake and checking for OpResults.Success.
 * The result goes to each symbol's Setup, along with a count for the garage and mission symbols.
 * This check runs once in Start and again on every SaveEvent from the app bus. Start subscribes to
 * SaveEvent and UserProfileReceived and OnDestroy removes both; the alliance button's visibility
 * is set in Awake and again whenever a user profile arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using pelvotro.pangolin.ui.alliance;
using UI.Vault;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The class that controls the main menu of the game.
/// </summary>
public class MainMenu : BaseDialog
{
    //These variables represent the flashing alert signals located next to the buttons that do stuff and need to be flashed
    public RoosterSymbol GarageRooster;
    public RoosterSymbol DronesRooster;
    public RoosterSymbol PickupsRooster;
    public RoosterSymbol MissionsRooster;
    public RoosterSymbol EventMissionsRooster;
    // Symbols that displays stats if you are in the right league
    public List<StatEnabledSymbol> StatSymbols;
    /// <summary>
    /// Optional: when left unassigned, RefreshAllianceButton does nothing and this script never
    /// shows or hides the alliance button.
    /// </summary>
    public Transform AllianceButtonContainer;


    /// <summary>
    /// Called when the object containing this script is created.  Note this happens before Start()(Awake always comes first).
    /// Refreshes the visibility of the alliance button.
    /// </summary>
    protected override void Awake()
    {
        // Sets the alliance button's visibility as early as possible, before Start and before the
        // base dialog's own Awake.
        RefreshAllianceButton();
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();

        // Sets every rooster once when the menu opens; after this they are only recomputed when a
        // SaveEvent arrives.
        CheckRoosters();

        App.Instance.Profile.PostLoadProfileChecks();
        // Both listeners are removed in OnDestroy, so any new subscription added here needs a
        // matching removal there.
        App.Instance.Bus.AddListener<SaveEvent>(OnSave);
        App.Instance.Bus.AddListener<UserProfileReceived>(OnUserProfileReceived);
    }

    public override void MovedDialogToTop(bool playTransition = true)
    {
        base.MovedDialogToTop(playTransition);
        // Re-checks the onboarding flow each time the main menu is moved back to the top, after
        // the base handling.
        App.Instance.CheckOnboardingFlow();
    }

    private void OnUserProfileReceived(UserProfileReceived obj)
    {
        RefreshAllianceButton();
    }

    private void RefreshAllianceButton()
    {
        if (AllianceButtonContainer != null)
        {
            // Shown only when the Crews feature flag is on and PlayerPrefKeys.IsHackerValue is
            // false; any other combination hides it.
            AllianceButtonContainer.gameObject.SetActive(FeatureFlags.Crews && !PlayerPrefKeys.IsHackerValue);
        }
    }

    /// <summary>
    /// Normal theater INIT call
    /// </summary>
    /// <param name="rootUI">The rootUI that the theater was added to</param>
    public override void Init(RootUI rootUI)
    {
        base.Init(rootUI);

        //Backgrounds
        RootUI.AddPrefabToUnderlay(Resources.Load<GameObject>("UIPrefabs/Background"));
    }

    // Called right before destroying
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Skips unsubscribing when App.Instance is already null, so its Bus is never read through
        // a null reference.
        if (App.Instance != null)
        {
            App.Instance.Bus.RemoveListener<SaveEvent>(OnSave);
            App.Instance.Bus.RemoveListener<UserProfileReceived>(OnUserProfileReceived);
        }
    }

    private void OnSave(SaveEvent save)
    {
        CheckRoosters();

        App.Instance.Profile.PostLoadProfileChecks();
        // Each stat symbol re-runs its own check after the save, alongside the rooster refresh
        // above.
        StatSymbols.ForEach(s => s.CheckTest());
    }

    private void CheckRoosters()
    {
        // Garage
        int howManyGarageThingsCanIDo = HowManyGarageThingsCanIDo();
        // The garage rooster shows whenever at least one garage action is available and displays
        // the count; for example, two unlockable vehicles plus one unseen skin give Setup(true,
        // 3).
        GarageRooster.Setup(howManyGarageThingsCanIDo > 0, howManyGarageThingsCanIDo);

        // Drones
        bool haveDrones = CanDoDroneThings();
        DronesRooster.Setup(haveDrones);

        // Pickups
        bool hasPickup = CanDoPickupThings();
        PickupsRooster.Setup(hasPickup);

        // Normal Missions
        int count;
        // count is an out value reset by each call, so the second call below overwrites it; the
        // event rooster's count is the completed standard missions plus the event mission.
        bool havePlayerMissions = CanDoMissionThings(out count, false);
        MissionsRooster.Setup(havePlayerMissions, count);

        // League Missions
        bool haveEventMission = CanDoMissionThings(out count, true);
        EventMissionsRooster.Setup(haveEventMission, count);

        // The shop refresh is tied to the rooster check, so it also runs on start and after every
        // save.
        App.Instance.Profile.Shop.RefreshShop();
    }

    /// <summary>
    /// Asks the player whether to quit the app when the main menu is on top.
    /// </summary>
    public override void CloseFromEscKey()
    {
        // Does nothing unless this menu is the current dialog.
        if (App.Instance.RootUI.Dialogs.CurrentDialog == this)
        {
            // The quit prompt is offered only on Android or in the editor; on other platforms the
            // key is ignored.
            if (Application.platform == RuntimePlatform.Android || Application.isEditor)
            {
                BasicDialog.Show(App.Instance.CoroutineRunner, Lang.Tran("quit-prompt", "Do you really want to exit the app?"),
                    false, "UIPrefabs/BasicDialog",
                    new BasicDialog.Button
                    {
                        Text = Lang.Tran("quit-confirm", "Yes, exit"),
                        Action = () => { Application.Quit(); }
                    },
                    new BasicDialog.Button
                    {
                        Text = Lang.Tran("quit-cancel", "No, stay"),
                        IsClose = true
                    });
            }
        }
    }

    /// <summary>
    /// Counts active missions whose entry is Complete and, when includeEventMission is true, adds
    /// one for a completed event mission; for example, two completed missions plus a completed
    /// event mission give count 3 and true, or 2 and true without the flag.
    /// </summary>
    private bool CanDoMissionThings(out int count, bool includeEventMission)
    {
        PlayerProfile profile = App.Instance.Profile;
        count = 0;
        foreach (PlayerMissions.MissionEntry mission in profile.Missions.ActiveMissions)
        {
            if (mission.Entry.Complete)
                count++;
        }

        if (includeEventMission)
        {
            if (profile.Events.ActiveMission != null && profile.Events.ActiveMission.Entry.Complete)
            {
                count++;
            }
        }

        return count > 0;
    }

    /// <summary>
    /// Walks the global upgrade options of the Pickups category and returns true at the first one
    /// whose fake unlock or fake upgrade reports Success; returns false if none do, including when
    /// the list is empty.
    /// </summary>
    private bool CanDoPickupThings()
    {
        PlayerProfile profile = App.Instance.Profile;
        PlayerUpgrades globalPlayerUpgradeSet = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;
        foreach (var u in globalPlayerUpgradeSet.upgradeOptions)
        {
            if (u.upgradeCategory != UpgradeCategoryType.Pickups) continue;

            if (profile.UnlockUpgrade(globalPlayerUpgradeSet, u.upgradeType, OpTypes.Fake) == OpResults.Success)
            {
                return true;
            }

            if (profile.Upgrade(globalPlayerUpgradeSet, u.upgradeType, OpTypes.Fake) == OpResults.Success)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// First checks every upgrade option of every drone template in the config, then the global
    /// upgrade options of the Drones category; the first fake unlock or upgrade that reports
    /// Success returns true.
    /// </summary>
    private bool CanDoDroneThings()
    {
        PlayerProfile profile = App.Instance.Profile;
        IPlayerGarage garage = profile.Garage;

        foreach (DroneTemplate d in GameConfigHandler.Instance.Data.DroneDatabase)
        {
            foreach (var u in d.upgradeOptions)
            {
                if (garage.UnlockDroneUpgrade(d, u.upgradeType, OpTypes.Fake) == OpResults.Success)
                {
                    return true;
                }

                if (garage.UpgradeDrone(d, u.upgradeType, OpTypes.Fake) == OpResults.Success)
                {
                    return true;
                }
            }
        }

        PlayerUpgrades globalPlayerUpgradeSet = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;
        foreach (var u in globalPlayerUpgradeSet.upgradeOptions)
        {
            if (u.upgradeCategory != UpgradeCategoryType.Drones) continue;
            
            if (profile.UnlockUpgrade(globalPlayerUpgradeSet, u.upgradeType, OpTypes.Fake) == OpResults.Success)
            {
                return true;
            }

            if (profile.Upgrade(globalPlayerUpgradeSet, u.upgradeType, OpTypes.Fake) == OpResults.Success)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts unlockable vehicles across the whole vehicle database, but checks upgrade options
    /// only for the vehicle matching the garage's current one; one option adds 2 if both its fake
    /// unlock and fake upgrade succeed.
    /// </summary>
    private int HowManyGarageThingsCanIDo()
    {
        IPlayerGarage garage = App.Instance.Profile.Garage;

        int result = 0;
        foreach (var v in GameConfigHandler.Instance.Data.PlayerVehicleDatabase)
        {
            if (garage.UnlockVehicle(v, OpTypes.Fake) == OpResults.Success)
            {
                result++;
            }

            if (garage.CurrentVehicle != null && garage.CurrentVehicle.Template == v.id)
            {
                foreach (var u in v.upgradeOptions)
                {
                    if (garage.UnlockVehicleUpgrade(v, u.upgradeType, OpTypes.Fake) == OpResults.Success)
                    {
                        result++;
                    }

                    if (garage.UpgradeVehicle(v, u.upgradeType, OpTypes.Fake) == OpResults.Success)
                    {
                        result++;
                    }
                }
            }
        }

        // Unseen skins are added on top, so the count can be above zero even when no vehicle
        // action is possible.
        result += App.Instance.Profile.Skins.UnseenSkins.Count();

        return result;
    }

    void OnVehicleSelected(VehicleProfileTO vehicle)
    {
    }

    public void OnPlayButtonPressed()
    {
        App.Instance.StartNewGame();
    }

    public void OnGarageButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/GarageMenu"));
    }

    public void OnDronesButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/DroneMenu"));
    }

    public void OnPickupsButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/PickupMenu"));
    }

    public void OnOptionsButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/OptionsMenu"));
    }

    public void OnMissionsButtonPressed()
    {
        App.Instance.OpenMissionsMenu();
    }

    public void OnLeagueRoomInfoButtonPressed()
    {
        App.Instance.RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/LeagueViewMenu"));
    }

    public void OnVaultButtonPressed()
    {
        VaultMenu.OpenVaultMenu(VaultDisplayMode.Auto);
    }

    public void OnShopButtonPressed()
    {
        App.Instance.OpenShopMenu("shop_button");
    }

    public void OnAllianceButtonPressed()
    {
        // Below the alliance minimum level, the tutorial prefab is shown instead of any alliance
        // dialog, whatever the network state.
        if (App.Instance.Profile.Resources.Level < GameConfigHandler.Instance.Data.AllianceConfig.allianceMinimumLevel)
        {
            var allianceMenu = Resources.Load<BaseDialog>("UIPrefabs/TutorialPhase_Triptych_03");
            App.Instance.RootUI.AddDialogPrefab(allianceMenu);
        }
        else
        {
            // Alliance dialogs open only while the network state is Connected; otherwise the
            // offline error is shown.
            if (App.Instance.Network.State == NetworkManager.NetworkState.Connected)
            {
                if (App.Instance.Profile.Alliance.MyAlliance != null)
                {
                    var allianceMenu = Resources.Load<BaseDialog>("UIPrefabs/Alliance/InAllianceDialog");
                    var dlg = App.Instance.RootUI.AddDialogPrefab(allianceMenu);
                    var inAlly = dlg.GetComponent<InAllianceDialog>();
                    // The in-alliance dialog is set up with the player's alliance right after it
                    // is added.
                    inAlly.SetupMyAlliance();
                }
                else
                {
                    var allianceMenu = Resources.Load<BaseDialog>("UIPrefabs/Alliance/NotInAllianceDialog");
                    App.Instance.RootUI.AddDialogPrefab(allianceMenu);
                }
            }
            else
            {
                AllianceErrorDisplay.ShowErrorDialog("alliance-offline-message");
            }
        }
    }
}
