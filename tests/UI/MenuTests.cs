/*
 * Walks through the screens that can be reached from the booted game's main menu. Each test boots
 * its own game, opens a screen by calling the menu's handler, taps controls through their
 * pointer-click handlers, and checks the profile's resources, upgrades and settings against the
 * amounts in the baked config. Shown is the usual step: it runs the action, steps thirty frames
 * and returns whatever dialog is on top. Buy and Close instead wait on the dialog stack with a
 * frame limit. Give adds resources through the profile itself, so a test can set up a purchase or
 * a level-up before tapping.
 */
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

        /// <summary>
        /// Toggles and Buttons handle pointer clicks themselves, so this also flips a Toggle's
        /// isOn, as the options test relies on.
        /// </summary>
        static void Tap(IPointerClickHandler control) { control.OnPointerClick(new PointerEventData(EventSystem.current)); }

        // Runs what the player did, a second of frames, and answers the screen on top.
        static BaseDialog Shown(BootedGame game, Action tap)
        {
            tap();
            // There is no condition here: it always steps thirty frames, even if the screen
            // appeared sooner.
            game.Step(() => false, 30);
            // A cast, so a top dialog that is not a BaseDialog throws here instead of returning
            // null.
            return (BaseDialog)game.App.RootUI.Dialogs.CurrentDialog;
        }

        static MainMenu Menu(BootedGame game) { return (MainMenu)game.App.RootUI.Dialogs.CurrentDialog; }

        static void Give(BootedGame game, ResourceType type, int amount)
        {
            // Goes through the profile's own Add, so what the game does on a gain follows, such as
            // the level-up dialog that the XP tests wait for.
            game.App.Profile.Resources.Add(new Resource { type = type, amount = amount }, false, false, false, RewardTerminal.RaceResources);
        }

        static int Has(BootedGame game, ResourceType type) { return game.App.Profile.Resources.Get(type); }

        /// <summary>
        /// Matches "Exception: " anywhere in any logged line.
        /// </summary>
        static void NoExceptions(BootedGame game) { Assert.DoesNotContain(game.Log, line => line.Contains("Exception: ")); }

        [Fact]
        public void TheMainMenusButtonsOpenTheirScreens()
        {
            using (var game = new BootedGame("menu-buttons"))
            {
                var menu = Menu(game);
                // Opens a screen, closes it and waits thirty frames, so each following handler is
                // called with the menu back on top.
                Func<Action, BaseDialog> open = tap => { var screen = Shown(game, tap); screen.Close(); game.Step(() => false, 30); return screen; };

                Assert.IsType<GarageMenu>(open(menu.OnGarageButtonPressed));
                Assert.Equal(UpgradePanel.UpgradePanelTypes.Drones, open(menu.OnDronesButtonPressed).GetComponent<UpgradePanel>().UpgradePanelType);
                Assert.Equal(UpgradePanel.UpgradePanelTypes.Pickups, open(menu.OnPickupsButtonPressed).GetComponent<UpgradePanel>().UpgradePanelType);
                Assert.IsType<OptionsDialog>(open(menu.OnOptionsButtonPressed));
                Assert.NotNull(open(menu.OnMissionsButtonPressed).GetComponent<MissionDisplayWidget>());
                // Inactive elements are counted too. The baked config has exactly one league.
                Assert.Single(open(menu.OnLeagueRoomInfoButtonPressed).GetComponentsInChildren<LeagueElement>(true));
                Assert.IsType<VaultMenu>(open(menu.OnVaultButtonPressed));
                Assert.IsType<ShopMenu>(open(menu.OnShopButtonPressed));
                Assert.IsType<NotInAllianceDialog>(open(menu.OnAllianceButtonPressed));
                // After all nine round trips the menu is on top again.
                Assert.Same(menu, game.App.RootUI.Dialogs.CurrentDialog);
                NoExceptions(game);
            }
        }

        // Buys a shop item on the screen shown (its buy button), then waits for the item's reward dialog to close.
        static void Buy(BootedGame game, BaseDialog screen, string item)
        {
            // Single fails the test if the item is missing or listed twice.
            Tap(screen.GetComponentsInChildren<ShopItem>().Single(shopItem => shopItem.ShopItemTemplate.Id == item).BuyButton);
            // The shop is on top again only once the purchase's reward dialog has closed. The wait
            // is up to 300 frames.
            Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog == screen, 300));
        }

        static void Close(BootedGame game, BaseDialog screen)
        {
            screen.Close();
            // Waits for the main menu on top, so the next screen is opened from it.
            Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog is MainMenu, 60));
        }

        [Fact]
        public void TheGarageUpgradesTheCarAndFitsTheBodyBoughtInTheShop()
        {
            using (var game = new BootedGame("garage"))
            {
                var profile = game.App.Profile;
                // 1600 covers exactly the three payments of 1000, 100 and 500 checked at the end,
                // which leaves zero.
                Give(game, ResourceType.SoftCurrency1, 1600);
                var shop = Shown(game, Menu(game).OnShopButtonPressed);
                Buy(game, shop, "body-1");
                // The shop's "body-1" is the config's first body.
                Assert.True(profile.Bodies.IsBodyUnlocked(GameConfigHandler.Instance.Data.VehicleBodyConfigs[0]));
                Assert.DoesNotContain(profile.Shop.GetActiveShopItems(), item => item.Id == "body-1"); // sold until the player has it
                Close(game, shop);
                var garage = Shown(game, Menu(game).OnGarageButtonPressed);

                // The first upgrade item raises Armor from level 0 to 1.
                Tap(garage.GetComponent<UpgradePanel>().UpgradeItems.First().Button);
                Assert.Equal(1, profile.Garage.GetUpgradeLevel(profile.Garage.CurrentVehicle, UpgradeType.Armor));
                // The last body on the panel is fitted through its resourceButton, which makes
                // body 1 current.
                Tap(garage.GetComponentsInChildren<VehicleBodyUI>().Last().transform.Find("resourceButton").GetComponent<ButtonSymbol>());

                Assert.Equal(1u, profile.Garage.CurrentVehicle.CurrentBody);
                Assert.Equal(1600 - 1000 - 100 - 500, Has(game, ResourceType.SoftCurrency1));
                NoExceptions(game);
            }
        }

        [Fact]
        public void AtLevelTwoTheGaragesSelectorPicksEitherVehicleByNameAndThePaintPanelPaintsIt()
        {
            using (var game = new BootedGame("vehicles"))
            {
                var profile = game.App.Profile;
                // A race's XP and the save at its end; the second vehicle is unlocked at the menu's save, and driven from then on.
                var levelUp = (LevelUpDialog)Shown(game, () =>
                {
                    // 200 XP reaches level 2 here, as the level-up dialog that follows shows.
                    Give(game, ResourceType.Xp, 200);
                    game.App.ProfileUtil.SaveAndSend();
                });
                // Continue is called only once CanClose holds.
                Assert.True(game.Step(() => levelUp.CanClose, 300));
                levelUp.Continue();
                // Waits for both the second vehicle in the garage and the menu back on top.
                Assert.True(game.Step(() => profile.Garage.GetVehicleTO(GameConfigHandler.Instance.Data.PlayerVehicleDatabase[1]) != null && game.App.RootUI.Dialogs.CurrentDialog is MainMenu, 300));
                Assert.Equal("vehicle-2", profile.Garage.CurrentVehicle.Template);
                var garage = Shown(game, Menu(game).OnGarageButtonPressed);
                var selector = garage.GetComponent<VehicleSelector>();
                // The selector names the current vehicle, which is now the second one.
                Assert.Equal("Interceptor", selector.VehicleName.text);

                selector.PrevVehicle();
                game.Step(() => false, 30);
                // Compared as a tuple, so a failure shows both values at once.
                Assert.Equal(("vehicle-1", "Roadster"), (profile.Garage.CurrentVehicle.Template, selector.VehicleName.text));
                var cans = garage.GetComponentsInChildren<SprayCanItem>();
                // Sorted by id because the order on the panel is not being checked.
                Assert.Equal(new uint[] { 1, 2 }, cans.Select(can => can.Skin.id).OrderBy(id => id));
                Tap(cans.Single(can => can.Skin.id == 2).Button);
                Assert.Equal(2u, profile.Garage.CurrentVehicle.CurrentSkin);
                // There is a single decal item, with the plain livery.
                Assert.Equal(LiverySlot.Plain, garage.GetComponentsInChildren<DecalItem>().Single().Livery);
                // Next from the first vehicle lands on the second one again.
                selector.NextVehicle();

                Assert.Equal("vehicle-2", profile.Garage.CurrentVehicle.Template);
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheDroneMenuSellsTheDroneWhoseUpgradeIsMaxedAfterItsTwoLevelsAndThePickupUpgrades()
        {
            using (var game = new BootedGame("drones"))
            {
                var profile = game.App.Profile;
                var menu = Menu(game);
                var drone = GameConfigHandler.Instance.Data.DroneDatabase[0];
                // The sum is exactly what the screens below take, as the zero balance checked at
                // the end requires.
                Give(game, ResourceType.SoftCurrency1, 300 + 100 + 200 + 100);

                var droneMenu = Shown(game, menu.OnDronesButtonPressed);
                Buy(game, droneMenu, "drone-1");
                var upgrade = droneMenu.GetComponent<UpgradePanel>().UpgradeItems.Single();
                // The drone's upgrade button turns to Upgrade once the purchase has gone through.
                Assert.True(game.Step(() => upgrade.ButtonType == UpgradeItem.ButtonTypes.Upgrade, 300));
                Tap(upgrade.Button);
                Tap(upgrade.Button);
                // Two levels max the drone's Buff upgrade, and its button shows Maxed.
                Assert.Equal((2, UpgradeItem.ButtonTypes.Maxed), (profile.Garage.GetUpgradeLevel(profile.Garage.GetDrone(drone), UpgradeType.Buff), upgrade.ButtonType));
                Close(game, droneMenu);
                var pickup = Shown(game, menu.OnPickupsButtonPressed).GetComponent<UpgradePanel>().UpgradeItems.Single();
                Tap(pickup.Button);
                // After the first tap the pickup's button shows Upgrade. The second tap gives
                // level 1.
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
                Tap(coins.BuyButton);
                // Two packs bring 1000 coins and leave 10 of the 50 gems a new player has, so each
                // pack gives 500 coins for 20 gems.
                Assert.Equal((1000, 10), (Has(game, ResourceType.SoftCurrency1), Has(game, ResourceType.PremiumCurrency)));

                Tap(coins.BuyButton); // the 10 gems left of the 50 a new player has don't pay for a third

                // Nothing changes when the price cannot be paid.
                Assert.Equal((1000, 10), (Has(game, ResourceType.SoftCurrency1), Has(game, ResourceType.PremiumCurrency)));
                NoExceptions(game);
            }
        }

        [Fact]
        public void ADeepLinkToAShopItemOpensTheShopScrolledToIt()
        {
            using (var game = new BootedGame("shop-deeplink"))
            {
                // The deep link goes through the same entry point the handler calls when a link
                // arrives. Shown's thirty frames let the shop open.
                var shop = (ShopMenu)Shown(game, () => AppsFlyerUtils.DeepLinkAttributionRecieved("fastlane://open/shop/coins-pack"));
                var scroll = shop.ItemList.GetComponentInChildren<ScrollRect>();
                var coins = shop.GetComponentsInChildren<ShopItem>().Single(item => item.ShopItemTemplate.Id == "coins-pack");

                // ScrollToItem scrolls for a second, then pops the item.
                Assert.True(game.Step(() => coins.transform.localScale != Vector3.one, 60));

                Assert.Equal(0.5f, scroll.verticalNormalizedPosition, 3); // the item's middle (the blank layout has no height)
                // The item sits directly under the scroll's content.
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
                // Tapping the first upgrade with no coins opens the funds dialog over the garage.
                var funds = Shown(game, () => Tap(garage.GetComponent<UpgradePanel>().UpgradeItems.First().Button));
                Assert.IsType<InsufficentFundsDialog>(funds);
                Assert.Equal("Not enough coins", funds.transform.Find("title").GetComponent<Text>().text);
                // 20 gems pay for the coin pack the dialog offers, which gives 500 coins.
                Give(game, ResourceType.PremiumCurrency, 20);

                Tap(funds.GetComponentInChildren<ShopItem>().BuyButton);

                Assert.Equal(500, Has(game, ResourceType.SoftCurrency1));
                // The purchase closes the funds dialog.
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

                Tap(vault.transform.Find("purchaseButton").GetComponent<ButtonSymbol>());

                // VaultMenu's unlock sequence shows what the vault held, then closes the menu; the vault cost 10 of the 50 gems.
                Assert.True(game.Step(() => vault.IsClosed && game.App.RootUI.Dialogs.CurrentDialog is MainMenu, 600));
                // Gems: 50 - 10 = 40. Coins: the 100 the vault held.
                Assert.Equal((100, 40), (Has(game, ResourceType.SoftCurrency1), Has(game, ResourceType.PremiumCurrency)));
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
                // Both sounds start on for a new device.
                Assert.True(options.MusicToggle.isOn && options.SoundToggle.isOn);

                // Toggles are tapped through their own click handler, which flips isOn and fires
                // the change.
                Tap(options.MusicToggle);
                Tap(options.SoundToggle);
                // Setting value fires the slider's change event, as a drag would.
                options.ControlSlider.value = 0.25f; // dragged a quarter of the way

                // The settings are kept in PlayerPrefKeys, which a reopened dialog reads.
                Assert.Equal((false, false, 0.25f), (PlayerPrefKeys.MusicEnabledValue, PlayerPrefKeys.SoundEnabledValue, PlayerPrefKeys.ControlSensitivityValue));
                Assert.Equal(Sound.MusicStates.Stop, game.App.Sound.MusicState);
                options.Close();
                game.Step(() => false, 30);
                // The reopened options read back the kept music setting.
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
                // There is one button per enabled language, in the config's order.
                Assert.Equal(LangConfigHandler.Instance.Data.languages.Where(Lang.IsEnabled).Select(language => language.id), buttons.Select(button => button.Language));
                Assert.Equal(2, buttons.Length);
                // Picks the button for whichever language is not current.
                var other = buttons.Single(button => button.Language != DeviceSettings.Language);

                Tap(other.GetComponent<Button>());

                Assert.Equal("fr", DeviceSettings.Language);
                Tap(buttons.Single(button => button.Language == "en").GetComponent<Button>()); // back: the process keeps the language (a static) for the next boot
                Assert.Equal("en", DeviceSettings.Language);
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheOptionsBugReportIsMailedToTheSupportAddress()
        {
            using (var game = new BootedGame("bug-report"))
            {
                var options = (OptionsDialog)Shown(game, Menu(game).OnOptionsButtonPressed);

                // ReportBug opens a mail link, which shows up as lastOpenedURL.
                options.ReportBug();

                Assert.StartsWith("mailto:support@example.com?subject=Bug%20Report%3A%20", Application.lastOpenedURL);
                NoExceptions(game);
            }
        }

        [Fact]
        public void OnAndroidTheOptionsGoogleButtonAsksToSignInAndSaysWhenNoOneCould()
        {
            // The platform is a static setting. It is saved here and put back in finally, so later
            // tests do not run as Android.
            var platform = Application.platform;
            Application.platform = RuntimePlatform.Android;
            try
            {
                using (var game = new BootedGame("social-login"))
                {
                    var options = Shown(game, Menu(game).OnOptionsButtonPressed);
                    // On Android the google panel is shown and the gameCenter one stays hidden.
                    Assert.True(options.transform.Find("googleLoggedOut").gameObject.activeSelf);
                    Assert.False(options.transform.Find("gameCenterLoggedOut").gameObject.activeSelf);

                    // No social service answers on this machine, so the sign-in fails and a
                    // BasicDialog is shown.
                    var failed = Shown(game, () => Tap(options.transform.Find("googleLoginButton").GetComponent<ButtonSymbol>()));

                    Assert.IsType<BasicDialog>(failed);
                    // No one is signed in afterwards.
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
        public void TheLeagueViewShowsTheFirstLeaguesNameAndItsInfoTheRewardsForBeatingItsBoss()
        {
            using (var game = new BootedGame("league"))
            {
                var league = Shown(game, Menu(game).OnLeagueRoomInfoButtonPressed);
                var element = league.GetComponentInChildren<LeagueElement>();
                // The first league's name, from the baked config.
                Assert.Equal("Street League", element.transform.Find("LeagueText").GetComponent<Text>().text);

                Tap(element.transform.Find("InfoButton").GetComponent<Button>());

                var info = league.GetComponentInChildren<LeagueViewInfo>();
                Func<string, string> shown = part => info.transform.Find(part).GetComponent<Text>().text;
                // The title, the reward line, and the boss's rewards of 500 coins and 10 gems.
                Assert.Equal(("Street League", "Rewards for defeating The Boss", "500", "10"),
                    (shown("TitleText"), shown("RewardText"), shown("SoftCurrencyAmount"), shown("PremiumCurrencyAmount")));
                NoExceptions(game);
            }
        }

        [Fact]
        public void AMissionARaceCompletedIsClaimedFromTheMissionsMenuForItsCoinsAndAStar()
        {
            using (var game = new BootedGame("missions"))
            {
                var profile = game.App.Profile;
                // One race played completes the only mission on offer.
                profile.Stats.Add(StatType.GamesPlayed, 1); // a race played
                var missions = Shown(game, Menu(game).OnMissionsButtonPressed);
                var mission = missions.GetComponentsInChildren<MissionDisplayElement>().Single();
                Assert.True(mission.Mission.Entry.Complete);

                // The completed mission is claimed by tapping it.
                Tap(mission.Button);
                game.Step(() => false, 60);

                Assert.True(mission.Mission.Entry.Resolved);
                // The claim gives 50 coins and one star.
                Assert.Equal((50, 1), (Has(game, ResourceType.SoftCurrency1), Has(game, ResourceType.MissionStars)));
                // One star is enough for the title shown.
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
                // ChangeName opens the dialog, and its name comes from the third line of the
                // answers, so nothing is typed here.
                Menu(game).GetComponent<ProfileWidget>().ChangeName();
                var dialog = UnityEngine.Object.FindObjectOfType<NameChangeDialog>();

                // The dialog closes by itself once it has read the name.
                Assert.True(game.Step(() => dialog.IsClosed, 60));
                Assert.Equal("Speedy", game.App.Profile.Name);
                NoExceptions(game);
            }
        }

        [Fact]
        public void AfterThreeRacesTheRatePromptAsksAtTheMenuAndRatingTheGameGivesTheRatingReward()
        {
            using (var game = new BootedGame("rate"))
            {
                // Three races meet the prompt's condition.
                game.App.Profile.Stats.Add(StatType.GamesPlayed, 3); // three races played
                Close(game, Shown(game, Menu(game).OnOptionsButtonPressed)); // the menu on top again checks the onboarding flows
                Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog is RateGameTutorialPhase, 300));
                var phase = (RateGameTutorialPhase)game.App.RootUI.Dialogs.CurrentDialog;
                // The bubble greets the profile by the name given at boot.
                Assert.Equal("Hey Racer, are you enjoying playing Fastlane?", phase.Bubble.text);
                var rate = (RateGameDialog)Shown(game, phase.OnYes);
                int gems = Has(game, ResourceType.PremiumCurrency);

                // Saying yes pays 10 gems at once, before the dialog closes.
                rate.OnYes();

                Assert.Equal(gems + 10, Has(game, ResourceType.PremiumCurrency));
                Assert.True(game.Step(() => rate.IsClosed, 300));
                // The flow is recorded among the profile's completed onboarding flows.
                Assert.Contains("rate-game", game.App.Profile.CompletedOnboardingFlows);
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheMenusNewsNoticeOpensTheNewsWhoseButtonOpensTheMissions()
        {
            using (var game = new BootedGame("news"))
            {
                // The notice is part of the main menu.
                var notice = Menu(game).GetComponentInChildren<NewsNotification>();
                var news = Shown(game, () => Tap(notice.transform.Find("button").GetComponent<ButtonSymbol>()));
                Assert.Equal("New missions", news.transform.Find("titleText").GetComponent<Text>().text);

                // The news dialog's call-to-action button leads to the missions screen.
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

                // The close is immediate. The menu returns within thirty frames.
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
                // The name is set on the field directly, as typing would set it.
                create.transform.Find("nameInput").GetComponent<InputField>().text = "Night Riders";

                create.ClickCreateAlliance();

                // Creating the alliance goes to the server, so the test waits up to 300 frames.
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
                // Each call queues a new confirm dialog and returns it once shown. Confirming sets
                // heard to "yes" and cancelling sets it to "no".
                Func<BaseDialog> ask = () => Shown(game, () => ConfirmDialog.AppendSequence(new ConfirmDialog.Parameters("Sure?", "OK", () => heard = "yes", () => heard = "no")));

                // The textButton confirms.
                Tap(ask().transform.Find("textButton").GetComponent<ButtonSymbol>());
                Assert.Equal("yes", heard);
                // The background's Button cancels.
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
                // 250 XP lifts a new profile to level 2.
                var dialog = (LevelUpDialog)Shown(game, () => Give(game, ResourceType.Xp, 250));
                // Level 2's reward adds 5 gems to the 50 a new player has.
                Assert.Equal((2, 50 + 5), (game.App.Profile.Resources.Level, Has(game, ResourceType.PremiumCurrency)));
                Assert.True(game.Step(() => dialog.CanClose, 300));

                // Continue closes the dialog at once, and its level text still reads 2.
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
                // 3590 s is ten seconds short of the hour, so the slot stays empty.
                ServerTime.Instance.SetCurrentTime(claimed + 3590 * 1000L);
                game.Step(() => false, 30);
                Assert.Empty(profile.Missions.ActiveMissions);
                // 3610 s is ten seconds past the hour, so the slot refills.
                ServerTime.Instance.SetCurrentTime(claimed + 3610 * 1000L);

                Assert.True(game.Step(() => profile.Missions.ActiveMissions.Count == 1, 30));
                // The refilled mission is new and not yet complete.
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
                // An item sold for money hides the in-game cost symbol.
                Assert.False(gems.CostSymbol.gameObject.activeSelf);
                NoExceptions(game);
            }
        }
    }
}
