using System;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.ui.alliance;
using pelvotro.pangolin.ui.alliances;
using pelvotro.pangolin.ui.Garage;
using Pangolin.Tests.Support;
using UI.Vault;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Pangolin.Tests.UI
{
    // The screens a player reaches from the booted game's main menu, on the start program's prefabs and the baked config: a
    // tap is the handler the button calls (a ButtonSymbol's button for the buttons the code wires). Any exception the game
    // logs fails a test.
    public class MenuTests
    {
        static void Tap(ButtonSymbol button) { button.Button.OnPointerClick(new PointerEventData(EventSystem.current)); }

        static void Tap(IPointerClickHandler control) { control.OnPointerClick(new PointerEventData(EventSystem.current)); }

        // Runs what the player did, a second of frames, and answers the screen on top.
        static BaseDialog Shown(BootedGame game, Action tap)
        {
            tap();
            game.Step(() => false, 30);
            return (BaseDialog)game.App.RootUI.Dialogs.CurrentDialog;
        }

        static MainMenu Menu(BootedGame game) { return (MainMenu)game.App.RootUI.Dialogs.CurrentDialog; }

        static void Give(BootedGame game, ResourceType type, int amount)
        {
            game.App.Profile.Resources.Add(new Resource { type = type, amount = amount }, false, false, false, RewardTerminal.RaceResources);
        }

        static int Has(BootedGame game, ResourceType type) { return game.App.Profile.Resources.Get(type); }

        static void NoExceptions(BootedGame game) { Assert.DoesNotContain(game.Log, line => line.Contains("Exception: ")); }

        [Fact]
        public void TheMainMenusButtonsOpenTheirScreens()
        {
            using (var game = new BootedGame("menu-buttons"))
            {
                var menu = Menu(game);
                Func<Action, BaseDialog> open = tap => { var screen = Shown(game, tap); screen.Close(); game.Step(() => false, 30); return screen; };

                Assert.IsType<GarageMenu>(open(menu.OnGarageButtonPressed));
                Assert.Equal(UpgradePanel.UpgradePanelTypes.Drones, open(menu.OnDronesButtonPressed).GetComponent<UpgradePanel>().UpgradePanelType);
                Assert.Equal(UpgradePanel.UpgradePanelTypes.Pickups, open(menu.OnPickupsButtonPressed).GetComponent<UpgradePanel>().UpgradePanelType);
                Assert.IsType<OptionsDialog>(open(menu.OnOptionsButtonPressed));
                Assert.NotNull(open(menu.OnMissionsButtonPressed).GetComponent<MissionDisplayWidget>());
                Assert.Single(open(menu.OnLeagueRoomInfoButtonPressed).GetComponentsInChildren<LeagueElement>(true));
                Assert.IsType<VaultMenu>(open(menu.OnVaultButtonPressed));
                Assert.IsType<ShopMenu>(open(menu.OnShopButtonPressed));
                Assert.IsType<NotInAllianceDialog>(open(menu.OnAllianceButtonPressed));
                Assert.Same(menu, game.App.RootUI.Dialogs.CurrentDialog);
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheGarageUpgradesTheCarAndFitsABodyThePlayerWon()
        {
            using (var game = new BootedGame("garage"))
            {
                var garage = Shown(game, Menu(game).OnGarageButtonPressed);
                var profile = game.App.Profile;
                Give(game, ResourceType.SoftCurrency1, 700);

                Tap(garage.GetComponent<UpgradePanel>().UpgradeItems.First().Button);
                Assert.Equal(1, profile.Garage.GetUpgradeLevel(profile.Garage.CurrentVehicle, UpgradeType.Armor));
                profile.Bodies.UnlockBody(GameConfigHandler.Instance.Data.VehicleBodyConfigs[0]);
                Tap(garage.GetComponentsInChildren<VehicleBodyUI>().Last().transform.Find("resourceButton").GetComponent<ButtonSymbol>());

                Assert.Equal(1u, profile.Garage.CurrentVehicle.CurrentBody);
                Assert.Equal(700 - 100 - 500, Has(game, ResourceType.SoftCurrency1));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheDroneAndPickupMenusUnlockAndUpgrade()
        {
            using (var game = new BootedGame("drones"))
            {
                var profile = game.App.Profile;
                var menu = Menu(game);
                var drone = GameConfigHandler.Instance.Data.DroneDatabase[0];
                profile.Garage.UnlockDrone(drone); // as a drone reward does
                Give(game, ResourceType.SoftCurrency1, 200);

                var drones = Shown(game, menu.OnDronesButtonPressed).GetComponent<UpgradePanel>();
                Tap(drones.UpgradeItems.Single().Button);
                Assert.Equal(1, profile.Garage.GetUpgradeLevel(profile.Garage.GetDrone(drone), UpgradeType.Buff));
                drones.GetComponent<BaseDialog>().Close();
                var pickup = Shown(game, menu.OnPickupsButtonPressed).GetComponent<UpgradePanel>().UpgradeItems.Single();
                Tap(pickup.Button);
                Assert.Equal(UpgradeItem.ButtonTypes.Upgrade, pickup.ButtonType);
                Tap(pickup.Button);

                Assert.Equal(1, profile.ItemUpgrades.GetUpgradeLevel(UpgradeType.Pickup1));
                Assert.Equal(0, Has(game, ResourceType.SoftCurrency1));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheShopSellsCoinsForGems()
        {
            using (var game = new BootedGame("shop"))
            {
                var shop = Shown(game, Menu(game).OnShopButtonPressed);
                var coins = shop.GetComponentsInChildren<ShopItem>().Single(item => item.ShopItemTemplate.Id == "coins-pack");
                Tap(coins.BuyButton);
                Assert.Equal(0, Has(game, ResourceType.SoftCurrency1));
                Give(game, ResourceType.PremiumCurrency, 25);

                Tap(coins.BuyButton);

                Assert.Equal((500, 5), (Has(game, ResourceType.SoftCurrency1), Has(game, ResourceType.PremiumCurrency)));
                NoExceptions(game);
            }
        }

        [Fact]
        public void ADeepLinkToAShopItemOpensTheShopScrolledToIt()
        {
            using (var game = new BootedGame("shop-deeplink"))
            {
                var shop = (ShopMenu)Shown(game, () => AppsFlyerUtils.DeepLinkAttributionRecieved("fastlane://open/shop/coins-pack"));
                var scroll = shop.ItemList.GetComponentInChildren<ScrollRect>();
                var coins = shop.GetComponentsInChildren<ShopItem>().Single(item => item.ShopItemTemplate.Id == "coins-pack");

                // ScrollToItem scrolls for a second, then pops the item.
                Assert.True(game.Step(() => coins.transform.localScale != Vector3.one, 60));

                Assert.Equal(0.5f, scroll.verticalNormalizedPosition, 3); // the item's middle (the blank layout has no height)
                Assert.Same(scroll.content, coins.transform.parent);
                NoExceptions(game);
            }
        }

        [Fact]
        public void AnUpgradeThePlayerCantAffordOffersTheCoinPack()
        {
            using (var game = new BootedGame("funds"))
            {
                var garage = Shown(game, Menu(game).OnGarageButtonPressed);
                var funds = Shown(game, () => Tap(garage.GetComponent<UpgradePanel>().UpgradeItems.First().Button));
                Assert.IsType<InsufficentFundsDialog>(funds);
                Assert.Equal("Not enough coins", funds.transform.Find("title").GetComponent<Text>().text);
                Give(game, ResourceType.PremiumCurrency, 20);

                Tap(funds.GetComponentInChildren<ShopItem>().BuyButton);

                Assert.Equal(500, Has(game, ResourceType.SoftCurrency1));
                Assert.True(funds.IsClosed);
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheVaultsPurchaseButtonOpensTheVaultAndItsCoinsReachThePlayer()
        {
            using (var game = new BootedGame("vault"))
            {
                var vault = Shown(game, Menu(game).OnVaultButtonPressed);
                Give(game, ResourceType.PremiumCurrency, 10);

                Tap(vault.transform.Find("purchaseButton").GetComponent<ButtonSymbol>());

                // VaultMenu's unlock sequence shows what the vault held, then closes the menu.
                Assert.True(game.Step(() => vault.IsClosed && game.App.RootUI.Dialogs.CurrentDialog is MainMenu, 600));
                Assert.Equal((100, 0), (Has(game, ResourceType.SoftCurrency1), Has(game, ResourceType.PremiumCurrency)));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheOptionsTogglesAndSliderChangeTheSettingsKeptForTheNextTime()
        {
            using (var game = new BootedGame("options"))
            {
                var menu = Menu(game);
                var options = (OptionsDialog)Shown(game, menu.OnOptionsButtonPressed);
                Assert.True(options.MusicToggle.isOn && options.SoundToggle.isOn);

                Tap(options.MusicToggle);
                Tap(options.SoundToggle);
                options.ControlSlider.value = 0.25f; // dragged a quarter of the way

                Assert.Equal((false, false, 0.25f), (PlayerPrefKeys.MusicEnabledValue, PlayerPrefKeys.SoundEnabledValue, PlayerPrefKeys.ControlSensitivityValue));
                Assert.Equal(Sound.MusicStates.Stop, game.App.Sound.MusicState);
                options.Close();
                game.Step(() => false, 30);
                Assert.False(((OptionsDialog)Shown(game, menu.OnOptionsButtonPressed)).MusicToggle.isOn);
                NoExceptions(game);
            }
        }

        [Fact]
        public void AnOptionsLanguageButtonSetsTheLanguage()
        {
            using (var game = new BootedGame("language"))
            {
                var buttons = Shown(game, Menu(game).OnOptionsButtonPressed).GetComponentsInChildren<UISetLanguage>();
                Assert.Equal(LangConfigHandler.Instance.Data.languages.Where(Lang.IsEnabled).Select(language => language.id), buttons.Select(button => button.Language));
                // The language other than the one set (while the LangConfig holds English alone, English).
                var other = buttons.FirstOrDefault(button => button.Language != DeviceSettings.Language) ?? buttons.Single();

                Tap(other.GetComponent<Button>());

                Assert.Equal(other.Language, DeviceSettings.Language);
                NoExceptions(game);
            }
        }

        [Fact]
        public void OnAndroidTheOptionsGoogleButtonAsksToSignInAndSaysWhenNoOneCould()
        {
            var platform = Application.platform;
            Application.platform = RuntimePlatform.Android;
            try
            {
                using (var game = new BootedGame("social-login"))
                {
                    var options = Shown(game, Menu(game).OnOptionsButtonPressed);
                    Assert.True(options.transform.Find("googleLoggedOut").gameObject.activeSelf);
                    Assert.False(options.transform.Find("gameCenterLoggedOut").gameObject.activeSelf);

                    var failed = Shown(game, () => Tap(options.transform.Find("googleLoginButton").GetComponent<ButtonSymbol>()));

                    Assert.IsType<BasicDialog>(failed);
                    Assert.Null(pelvotro.social.ApeSocial.Platform.LocalUser);
                    NoExceptions(game);
                }
            }
            finally
            {
                Application.platform = platform;
            }
        }

        [Fact]
        public void AMissionARaceCompletedIsClaimedFromTheMissionsMenuForItsCoinsAndAStar()
        {
            using (var game = new BootedGame("missions"))
            {
                var profile = game.App.Profile;
                profile.Stats.Add(StatType.GamesPlayed, 1); // a race played
                var missions = Shown(game, Menu(game).OnMissionsButtonPressed);
                var mission = missions.GetComponentsInChildren<MissionDisplayElement>().Single();
                Assert.True(mission.Mission.Entry.Complete);

                Tap(mission.Button);
                game.Step(() => false, 60);

                Assert.True(mission.Mission.Entry.Resolved);
                Assert.Equal((50, 1), (Has(game, ResourceType.SoftCurrency1), Has(game, ResourceType.MissionStars)));
                Assert.Equal("Rookie", missions.GetComponent<MissionStarWidget>().Title.text);
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheProfileWidgetChangesThePlayersName()
        {
            // The start program types the answers on the console: the terms, the first name, then the new one.
            using (var game = new BootedGame("name-change", "y\nRacer\nSpeedy\n"))
            {
                Menu(game).GetComponent<ProfileWidget>().ChangeName();
                var dialog = UnityEngine.Object.FindObjectOfType<NameChangeDialog>();

                Assert.True(game.Step(() => dialog.IsClosed, 60));
                Assert.Equal("Speedy", game.App.Profile.Name);
                NoExceptions(game);
            }
        }

        [Fact]
        public void RatingTheGameGivesTheRatingReward()
        {
            using (var game = new BootedGame("rate"))
            {
                var rate = (RateGameDialog)Shown(game, () => game.App.RootUI.AddDialogPrefab(Resources.Load<RateGameDialog>("UIPrefabs/RateGameDialog")).Activate(true));

                rate.OnYes();

                Assert.Equal(10, Has(game, ResourceType.PremiumCurrency));
                Assert.True(game.Step(() => rate.IsClosed, 300));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheMenusNewsNoticeOpensTheNewsWhoseButtonOpensTheMissions()
        {
            using (var game = new BootedGame("news"))
            {
                var notice = Menu(game).GetComponentInChildren<NewsNotification>();
                var news = Shown(game, () => Tap(notice.transform.Find("button").GetComponent<ButtonSymbol>()));
                Assert.Equal("New missions", news.transform.Find("titleText").GetComponent<Text>().text);

                var missions = Shown(game, () => Tap(news.transform.Find("ctaButton").GetComponent<ButtonSymbol>()));

                Assert.NotNull(missions.GetComponent<MissionDisplayWidget>());
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheNewsDialogsCloseButtonClosesIt()
        {
            using (var game = new BootedGame("news-close"))
            {
                var notice = Menu(game).GetComponentInChildren<NewsNotification>();
                var news = Shown(game, () => Tap(notice.transform.Find("button").GetComponent<ButtonSymbol>()));

                Tap(news.transform.Find("closeButton").GetComponent<ButtonSymbol>());

                Assert.True(news.IsClosed);
                Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog is MainMenu, 30));
                NoExceptions(game);
            }
        }

        [Fact]
        public void APlayerCreatesAnAllianceFromTheAllianceScreenAndThenSeesIt()
        {
            using (var game = new BootedGame("alliance-screens"))
            {
                var notIn = (NotInAllianceDialog)Shown(game, Menu(game).OnAllianceButtonPressed);
                var create = (CreateAllianceDialog)Shown(game, notIn.ClickCreateAlliance);
                create.transform.Find("nameInput").GetComponent<InputField>().text = "Night Riders";

                create.ClickCreateAlliance();

                Assert.True(game.Step(() => game.App.Profile.Alliance.MyAlliance != null, 300));
                Assert.Equal("Night Riders", game.App.Profile.Alliance.MyAlliance.Data.name);
                Assert.True(game.Step(() => UnityEngine.Object.FindObjectOfType<InAllianceDialog>() != null, 60));
                NoExceptions(game);
            }
        }

        [Fact]
        public void AConfirmDialogConfirmsWithItsButtonAndCancelsWithItsBackground()
        {
            using (var game = new BootedGame("confirm"))
            {
                string heard = null;
                Func<BaseDialog> ask = () => Shown(game, () => ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters("Sure?", "OK", () => heard = "yes", () => heard = "no")));

                Tap(ask().transform.Find("textButton").GetComponent<ButtonSymbol>());
                Assert.Equal("yes", heard);
                Tap(ask().transform.Find("bg").GetComponent<Button>());

                Assert.Equal("no", heard);
                Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog is MainMenu, 30));
                NoExceptions(game);
            }
        }

        [Fact]
        public void ALevelUpShowsTheLevelUpDialogWithTheLevelsReward()
        {
            using (var game = new BootedGame("levelup"))
            {
                var dialog = (LevelUpDialog)Shown(game, () => Give(game, ResourceType.Xp, 250));
                Assert.Equal((2, 5), (game.App.Profile.Resources.Level, Has(game, ResourceType.PremiumCurrency)));
                Assert.True(game.Step(() => dialog.CanClose, 300));

                dialog.Continue();

                Assert.True(dialog.IsClosed);
                Assert.Equal("2", dialog.LevelUpText.text);
                NoExceptions(game);
            }
        }

        [Fact]
        public void AClaimedMissionsSlotIsRefilledOnlyOnceItHasRecharged()
        {
            using (var game = new BootedGame("mission-recharge"))
            {
                var profile = game.App.Profile;
                profile.Stats.Add(StatType.GamesPlayed, 1);
                var missions = Shown(game, Menu(game).OnMissionsButtonPressed);
                Tap(missions.GetComponentInChildren<MissionDisplayElement>().Button);
                game.Step(() => false, 60);
                Assert.Empty(profile.Missions.ActiveMissions); // the new profile's charge from the epoch went on its first mission

                long claimed = ServerTime.NowMs; // the baked recharge is an hour
                ServerTime.Instance.SetCurrentTime(claimed + 3590 * 1000L);
                game.Step(() => false, 30);
                Assert.Empty(profile.Missions.ActiveMissions);
                ServerTime.Instance.SetCurrentTime(claimed + 3610 * 1000L);

                Assert.True(game.Step(() => profile.Missions.ActiveMissions.Count == 1, 30));
                Assert.False(missions.GetComponentsInChildren<MissionDisplayElement>().Single().Mission.Entry.Complete);
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheGemPackSoldForMoneyShowsItsPrice()
        {
            using (var game = new BootedGame("shop-price"))
            {
                var shop = Shown(game, Menu(game).OnShopButtonPressed);
                var gems = shop.GetComponentsInChildren<ShopItem>().Single(item => item.ShopItemTemplate.Id == "gems-pack");

                Assert.Equal("$0.99", gems.PriceLabel.text); // the baked SKU's nominal value: the store stand-in gives no price
                Assert.False(gems.CostSymbol.gameObject.activeSelf);
                NoExceptions(game);
            }
        }
    }
}
