// The start program: what the Unity player does for this game and no more. It builds what the first scene
// (Startup) holds, registers the few prefabs whose loaders use more than a blank placeholder has, and drives the
// engine stand-in's frame loop so that App boots as Unity would run it; the console stands in for the touches the
// terms and name dialogs wait for. The game-server stand-in is started in-process on a free loopback port unless
// PANGOLIN_GAME_SERVER already points at one. The run ends a few seconds after the main menu is up (or on Ctrl+C).
using System;
using System.Reflection;
using Pangolin.Server;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.ui.alliance;
using pelvotro.pangolin.ui.alliances;
using pelvotro.pangolin.ui.Garage;
using pelvotro.pangolin.ui.holiday;
using pelvotro.pangolin.ui.Social;
using UI.HUD.RaceBoost;
using UnityEngine;

namespace Pangolin.Start
{
    public static class Program
    {
        /// <summary>Seconds the run goes on once the main menu is up (the startup checks run in those frames).</summary>
        public const float MenuSeconds = 3f;
        /// <summary>Seconds after which a run that never reaches the menu ends.</summary>
        public const float MaxSeconds = 60f;

        /// <summary>
        /// stop is set by the Ctrl+C handler on its own thread and read by the frame loop. asking
        /// goes the other way, set around Ask's blocking read. volatile makes each side see the
        /// other's latest write.
        /// </summary>
        static volatile bool asking, stop;
        /// <summary>The project's layer of the cars' damage colliders.</summary>
        const int DamageLayer = 8;

        public static int Main(string[] args)
        {
            // An optional first argument replaces MaxSeconds. It is parsed with the invariant
            // culture, so 90.5 reads the same in every locale. A malformed value throws before
            // anything starts.
            float maxSeconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : MaxSeconds;
            // Ctrl+C ends the run as the player quits; while a question waits for its answer, at once.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = !asking; stop = true; };

            bool reached;
            using (Setup(Console.In))
            {
                // Below zero until the first frame that finds the menu up; after that it holds
                // that frame's realtime and is never set again.
                float menuAt = -1f;
                EngineLoop.Run(() =>
                {
                    if (menuAt < 0f && ReachedMainMenu())
                        menuAt = Time.realtimeSinceStartup;
                    // The loop ends on Ctrl+C, after maxSeconds in all, or MenuSeconds after the
                    // menu came up. With the menu up at 12.4 s and the default 3 s, it ends just
                    // past 15.4 s. && binds tighter than ||.
                    return stop || Time.realtimeSinceStartup > maxSeconds || menuAt >= 0f && Time.realtimeSinceStartup - menuAt > MenuSeconds;
                });
                // Asked again after the loop, so the exit code says whether the menu is up at the
                // end, however the loop stopped.
                reached = ReachedMainMenu();
                Debug.Log(reached ? "Start: the main menu is up with a logged-in profile; quitting" : "Start: quitting before the main menu");
                EngineLoop.Quit();
            }
            // The player's process ends on quit, with the start's result as its exit code.
            Environment.Exit(reached ? 0 : 1);
            return 0;
        }

        /// <summary>What Setup started beside the game: disposing it stops the server stand-in and the console's answers.</summary>
        public sealed class Started : IDisposable
        {
            /// <summary>The server stand-in it started, or null when PANGOLIN_GAME_SERVER already named one.</summary>
            public GameServer Server { get; internal set; }
            /// <summary>
            /// The delegate instance that was added to OnUpdate, kept so Dispose can remove it. A
            /// new lambda would not be equal to it, and the handler would stay subscribed.
            /// </summary>
            internal Action Answer;

            public void Dispose()
            {
                EngineLoop.OnUpdate -= Answer;
                EngineLoop.Scenes.Remove("Startup");
                EngineLoop.Scenes.Remove("Blank");
                if (Server != null)
                {
                    Server.Dispose();
                    Environment.SetEnvironmentVariable(GameServer.ServerVariable, null);
                }
            }
        }

        /// <summary>
        /// Starts the server stand-in (when PANGOLIN_GAME_SERVER is not set, and then points the variable at it),
        /// registers the scenes and prefabs and builds the Startup scene; the frame loop then boots App. The terms
        /// and name dialogs take their answers from answers (the console).
        /// </summary>
        public static Started Setup(System.IO.TextReader answers)
        {
            var started = new Started();
            // An empty value counts as unset.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(GameServer.ServerVariable)))
            {
                started.Server = GameServer.Start(0);
                Environment.SetEnvironmentVariable(GameServer.ServerVariable, "127.0.0.1:" + started.Server.Port);
                Debug.Log("Start: game server stand-in on 127.0.0.1:" + started.Server.Port);
            }

            // Prefabs and the answer hook go in before the Startup scene is built, so App finds
            // them from its first frame.
            RegisterAssets();
            started.Answer = AnswerFrom(answers);
            EngineLoop.OnUpdate += started.Answer;
            EngineLoop.Scenes["Startup"] = BuildStartup;
            // App loads Blank before the menu and each race: the scene's camera (Camera.main, which the race's camera controllers move).
            EngineLoop.Scenes["Blank"] = () => new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            // Built now, as Unity loads the first scene itself; the Scenes entry above serves only
            // a later load of Startup.
            BuildStartup();
            return started;
        }

        /// <summary>
        /// The Startup scene: the App object, the AWS SDK's initializer that App waits for, and the audio object, Fabric's
        /// manager with the Sound that Sound.EnsureInitialized takes and its music group (Audio/MUSIC, MenuTestMusic's).
        /// </summary>
        static void BuildStartup()
        {
            new GameObject("App").AddComponent<App>();
            new GameObject("UnityInitializer").AddComponent<Amazon.UnityInitializer>();
            var audio = new GameObject("Audio", typeof(Fabric.FabricManager), typeof(Sound));
            new GameObject("MUSIC", typeof(Fabric.GroupComponent)).transform.SetParent(audio.transform, false);
        }

        /// <summary>
        /// The prefabs whose blank placeholder would lack what their loader goes on to use (a component taken from a plain
        /// GameObject, a field read at once, the dialog class a BaseDialog stands for): each carries just that.
        /// </summary>
        static void RegisterAssets()
        {
            // RootUI: App instantiates the plain GameObject and takes its RootUI; the root canvas holds the EventSystem
            // that SARootUI looks for among its children.
            Resources.Register("RootUI", Resources.CreatePrefab("RootUI", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<RootUI>();
                new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem)).transform.SetParent(go.transform, false);
            }));
            // The splash: App waits on its TransitionIn and, when it closes it, on its TransitionOut.
            Resources.Register("Transitions/Transition_Splash", Resources.CreatePrefab("Transition_Splash", go =>
            {
                var splash = go.AddComponent<SplashDialog>();
                splash.TransitionIn = go.AddComponent<UIAnimSequence>();
                splash.TransitionOut = go.AddComponent<UIAnimSequence>();
            }));
            // The name dialog App forces while the profile has no name, loaded as a BaseDialog: its name field and Confirm.
            Resources.Register("UIPrefabs/NameChange", Resources.CreatePrefab("NameChange", go =>
            {
                var dialog = go.AddComponent<NameChangeDialog>();
                // The input field lives on its own child. The dialog reaches it through NameField,
                // which AnswerFrom fills.
                dialog.NameField = new GameObject("Name", typeof(UnityEngine.UI.InputField)).GetComponent<UnityEngine.UI.InputField>();
                dialog.NameField.transform.SetParent(go.transform, false);
            }));
            // Radio: two stations of two tracks each, a track's name, artist and the Fabric event it plays (the music is missing
            // art: the event plays nothing; no station icon). On iOS the stereo's in-game music plays the same stations from
            // RadioTracks/StereoStations.
            Resources.Register("Radio", Resources.CreatePrefab("Radio", go => go.AddComponent<Radio>().Stations = Array.ConvertAll(RadioStations, station => new Radio.Station
                { Name = station.Name, Tracks = Array.ConvertAll(station.Tracks, track => new Radio.Track { Name = track.Name, Artist = track.Artist, Event = track.Event }) })));
            // The stations asset is a ScriptableObject rather than a prefab, so it is registered
            // as made.
            var stereoStations = ScriptableObject.CreateInstance<SAStereoNS.AppMusicScriptableObject>();
            stereoStations.Stations = Array.ConvertAll(RadioStations, station => new SAStereoNS.Station
                { Name = station.Name, Tracks = Array.ConvertAll(station.Tracks, track => new SAStereoNS.Track { Name = track.Name, Artist = track.Artist, Event = track.Event }) });
            Resources.Register("RadioTracks/StereoStations", stereoStations);
            // The terms dialog App loads as a BaseDialog: the startup terms dialog, whose buttons agree or quit, and its links
            // to the terms and the privacy policy (ExternalLink).
            Resources.Register("UIPrefabs/StartupTermsAcceptDialog", Resources.CreatePrefab("StartupTermsAcceptDialog", go =>
            {
                go.AddComponent<StartupTermsAndConditionsDialog>();
                var link = go.AddComponent<ExternalLink>();
                Child(go, "Terms").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(link.OpenTermsAndConditions);
                Child(go, "Privacy").AddComponent<UnityEngine.UI.Button>().onClick.AddListener(link.OpenPrivacyPolicy);
            }));
            // The screens the game loads as a plain BaseDialog or GameObject: the class each prefab carries (the engine
            // stand-in's placeholder gives it, and the parts its code reads).
            // The main menu and the widgets it holds: the live event's panel (its states and mission), the league's name and
            // boss, the buttons' roosters, the holiday button's rooster and timer, the timed buffs and the special-offer notice.
            Resources.RegisterClass("UIPrefabs/MainMenu", typeof(MainMenu), typeof(ProfileWidget), typeof(NotificationChecker),
                typeof(EventsDisplayWidget), typeof(pelvotro.pangolin.ui.League.LeagueInfoWidget), typeof(MainMenuRoosters),
                typeof(HolidayMenuButton), typeof(TimedPlayerBuffIndicators), typeof(ShopSpecialOfferNotificationSwitcher));
            // The screens the main menu's buttons open: a garage, drone or pickup menu is a dialog with its selectors and
            // upgrade panel, whose mode the prefab sets (the drone menu's panel scrolls its UI list to a drone just won); the
            // missions menu shows its missions and its rank's stars at once.
            Resources.RegisterClass("UIPrefabs/GarageMenu", typeof(GarageMenu), typeof(VehicleSelector), typeof(UpgradePanel), typeof(PaintJobPanel), typeof(VehicleBodiesPanel));
            // The setup reads the UpgradePanel from the listed types. Dropping that type from the
            // list makes GetComponent return null and the setup throw; the same holds for
            // PickupMenu.
            Resources.RegisterClass("UIPrefabs/DroneMenu", go => go.GetComponent<UpgradePanel>().UpgradePanelType = UpgradePanel.UpgradePanelTypes.Drones,
                typeof(RectTransform), typeof(BaseDialog), typeof(DroneSelector), typeof(DroneSideSelector), typeof(UpgradePanel));
            Resources.RegisterClass("UIPrefabs/PickupMenu", go => go.GetComponent<UpgradePanel>().UpgradePanelType = UpgradePanel.UpgradePanelTypes.Pickups,
                typeof(BaseDialog), typeof(UpgradePanel));
            // The league view: the leagues, the player's league room and the global leaderboard (a UI element, as the entries its
            // leaderboards lay out are).
            Resources.RegisterClass("UIPrefabs/LeagueViewMenu", typeof(RectTransform), typeof(LeagueViewDialog), typeof(LeaderboardWidget), typeof(GlobalLeaderboardWidget));
            Resources.RegisterClass("UIPrefabs/MissionsMenu", go =>
            {
                go.GetComponent<MissionDisplayWidget>().AutoInit = true;
                go.GetComponent<MissionStarWidget>().AutoInit = true;
            }, typeof(RectTransform), typeof(BaseDialog), typeof(MissionDisplayWidget), typeof(MissionStarWidget));
            // The options dialog opens on its first tab (OptionsDialog.OnStart): the prefab holds one, a button and its page. Its
            // music and sound toggles (on) and its sensitivity slider call their handlers; a language button (UISetLanguage) for
            // each language the LangConfig holds; the social sign-in panel with its Google and Game Center buttons.
            Resources.RegisterClass("UIPrefabs/OptionsMenu", go =>
            {
                var options = go.GetComponent<OptionsDialog>();
                var tab = Child(go, "Tab");
                options.ToggleOptions.Add(new OptionsDialog.ToggleOption { Button = tab.AddComponent<UnityEngine.UI.Button>(), Root = tab });
                // Both toggles are turned on before the listeners are added, so setting them calls
                // no handler.
                options.MusicToggle.isOn = options.SoundToggle.isOn = true;
                options.MusicToggle.onValueChanged.AddListener(options.MusicToggleChanged);
                options.SoundToggle.onValueChanged.AddListener(options.SoundToggleChanged);
                options.ControlSlider.onValueChanged.AddListener(options.SliderValueChanged);
                // This reads LangConfigHandler.Instance.Data, which must be set by the time the
                // setup runs. Each button's child name and Language come from the language's id.
                foreach (var language in LangConfigHandler.Instance.Data.languages)
                {
                    var setLanguage = Child(go, "Language " + language.id).AddComponent<UISetLanguage>();
                    setLanguage.Language = language.id;
                    setLanguage.gameObject.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(setLanguage.SetLanguage);
                }
            }, typeof(OptionsDialog), typeof(SocialLogins));
            // The baked rate-the-game phase, loaded as a TutorialPhaseDialog: the rating's phase dialog.
            Resources.RegisterClass("UIPrefabs/TutorialPhase_RateGame", typeof(RateGameTutorialPhase));
            // The alliance dialogs (below the alliance level, the locked one); the create-alliance dialog's choice of type
            // (CreateAllianceDialog.DoCreateAlliance reads it): public, chosen, or by request.
            Resources.RegisterClass("UIPrefabs/TutorialPhase_Triptych_03", typeof(AllianceLevelLockedDialog));
            Resources.RegisterClass("UIPrefabs/Alliance/NotInAllianceDialog", typeof(NotInAllianceDialog));
            Resources.RegisterClass("UIPrefabs/Alliance/InAllianceDialog", typeof(InAllianceDialog));
            Resources.RegisterClass("UIPrefabs/Alliance/AllianceRequestScreen", typeof(AllianceJoinRequestsDialog));
            Resources.RegisterClass("UIPrefabs/Alliance/CreateAllianceDialog", go =>
            {
                var allianceType = go.GetComponentInChildren<RadioGroup>(true);
                Func<string, RagioGroupEntry> entry = value => new RagioGroupEntry { SelectionButton = Child(allianceType.gameObject, value).AddComponent<UnityEngine.UI.Button>(), Value = value };
                // entries is set by field name through Carry. Their order is what defaultSelection
                // indexes, so 0 selects public.
                Carry(allianceType, "entries", new[] { entry("public"), entry("byrequest") });
                allianceType.defaultSelection = 0;
            }, typeof(CreateAllianceDialog));
            // The holiday screen App opens: its buttons (the prefab's register and race buttons call HandleRegister and
            // HandleRace; the code wires the garage and shop ones), the rooster on its garage button, the timer, the reward
            // tiers, the parts shown registered or not, and one shown in each state of the holiday. The holiday garage its
            // garage button opens holds the holiday's upgrades.
            Resources.RegisterClass("UIPrefabs/HolidayMenu", go =>
            {
                // HolidayStateSwitch is private and nested, and reached by name. Renaming it, obj
                // or states makes GetNestedType or GetField return null and the setup throw.
                Type entry = typeof(HolidayStateSwitcher).GetNestedType("HolidayStateSwitch", BindingFlags.NonPublic);
                var states = (HolidayState[])Enum.GetValues(typeof(HolidayState));
                // One switch per HolidayState value, each holding only the child named after its
                // own state.
                var switches = Array.CreateInstance(entry, states.Length);
                for (int i = 0; i < states.Length; i++)
                {
                    object part = Activator.CreateInstance(entry);
                    entry.GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(part, Child(go, states[i].ToString()));
                    entry.GetField("states", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(part, new[] { states[i] });
                    switches.SetValue(part, i);
                }
                Carry(go.GetComponent<HolidayStateSwitcher>(), "switches", switches);
            }, typeof(HolidayMenu), typeof(HolidayButtons), typeof(HolidayGarageRooster), typeof(HolidayTimer), typeof(HolidayRewardTiers),
                typeof(HolidayRegisteredStateSwitcher), typeof(HolidayStateSwitcher));
            Resources.RegisterClass("UIPrefabs/HolidayGarageMenu", typeof(HolidayGarageMenu), typeof(HolidayUpgradePanel));
            // The config's prefabs: the chests' reward dialog, and the shop's item, which the insufficient-funds dialog
            // centres as a UI element.
            Resources.RegisterClass("UIPrefabs/CurrencyRewardDialog", typeof(CurrencyRewardDialog));
            Resources.RegisterClass("UIPrefabs/Shop/ShopItem", typeof(RectTransform), typeof(ShopItem));
            // The shop scrolls its list to an item (ShopItemList.ScrollToItem): the scroll rect's viewport holds the list's content.
            Resources.RegisterClass("UIPrefabs/ShopMenu", go =>
            {
                var list = go.GetComponentInChildren<ShopItemList>(true);
                var scroll = list.GetComponentInChildren<UnityEngine.UI.ScrollRect>(true);
                // The viewport is a new child of the scroll rect. The list's placeholder must hold
                // a child named content, or the cast gives null and SetParent throws.
                scroll.viewport = Child(scroll.gameObject, "Viewport").AddComponent<RectTransform>();
                scroll.content = (RectTransform)list.transform.Find("content");
                scroll.content.SetParent(scroll.viewport, false);
            }, typeof(ShopMenu));
            // The news dialog's close button (NewsDialog.Setup sets what it does).
            Resources.RegisterClass("UIPrefabs/NewsDialog", go => Carry(go.GetComponent<NewsDialog>(), "closeButtons", new[] { Child(go, "closeButton").AddComponent<ButtonSymbol>() }),
                typeof(NewsDialog));
            // The persistent overlays App adds for the menu: the radio (the stereo on iOS) and the resources.
            Resources.RegisterClass("UIPrefabs/RadioMenu", typeof(RadioWidget));
            Resources.RegisterClass("UIPrefabs/StereoUI", typeof(SAStereoNS.SAStereoUI));
            Resources.RegisterClass("UIPrefabs/ResourcesMenu", typeof(ResourceSymbol));
            // The race's start: its intro, three seconds (blank) in which the race boosts are picked on the palette (each a
            // RaceBoostActionable made from the palette's blank prefab part, with its RaceBoostDisplay; its button calls Tapped).
            Resources.RegisterClass("UIPrefabs/HUD/StartingHUD", hud => hud.GetComponent<StartingHUD>().Sequence.Delay = 3f, typeof(StartingHUD), typeof(RaceBoostPalette));
            // The race's HUDs and the trackers over its cars: the health bar's two colours (health, shield) that PlayingHUD
            // picks from; the score's and health's text and bar, which the car's view finds among the tracker's children.
            // The results' vault drops (DropMisser, in ExperienceResults) take from a pool of drop particles: one blank drop.
            Resources.RegisterClass("UIPrefabs/HUD/FinishedHUD", go => Carry(go.GetComponentInChildren<UI.Vault.DropMisser>(true), "prefabs",
                new[] { new GameObject("Drop", typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>() }), typeof(FinishedHUD));
            Resources.RegisterClass("UIPrefabs/HUD/PlayingHUD", hud => hud.GetComponent<PlayingHUD>().HealthBar.ColorGradients = new[] { new Gradient(), new Gradient() }, typeof(PlayingHUD));
            Resources.RegisterClass("UIPrefabs/ScorePrefab", go => new GameObject("Score", typeof(UnityEngine.UI.Text)).transform.SetParent(go.transform, false), typeof(WorldTrackingUI));
            // Shared by the normal and the boss health bars, which differ only in their path.
            Action<GameObject> healthBar = go => new GameObject("Health", typeof(ProgressBar)).transform.SetParent(go.transform, false);
            Resources.RegisterClass("UIPrefabs/HealthBarPrefab", healthBar, typeof(WorldTrackingUI));
            Resources.RegisterClass("UIPrefabs/HealthBarPrefabBoss", healthBar, typeof(WorldTrackingUI));
            // The race's prefabs the baked config names, by folder: the view each carries. A car's damage collider is on the
            // project's DamageLayer (which lasers are cast against) and carries the collision event the others' views look
            // for; a pickup, an obstacle and a bullet meet the cars through a box collider of their own, beside a blank sprite; a
            // weapon's view flips its sprite.
            LayerMask.SetLayerName(DamageLayer, "DamageLayer");
            Action<GameObject> car = go =>
            {
                var collider = go.GetComponentInChildren<BoxCollider2D>();
                // The layer goes on the collider's own object, not on the car's root.
                collider.gameObject.layer = DamageLayer;
                collider.gameObject.AddComponent<VehicleCollisionEvent>().ParentVehicle = go.GetComponent<VehicleView>();
            };
            Action<GameObject> sprite = go => go.AddComponent<SpriteRenderer>();
            Action<GameObject> touched = go =>
            {
                go.AddComponent<BoxCollider2D>();
                sprite(go);
            };
            Resources.RegisterClass("Vehicles", car, typeof(VehicleView));
            Resources.RegisterClass("Vehicles/rival", car, typeof(RivalVehicleView));
            Resources.RegisterClass("Vehicles/league-boss", car, typeof(LeagueBossVehicleView));
            Resources.RegisterClass("Drones", typeof(DroneView));
            Resources.RegisterClass("Weapons", sprite, typeof(WeaponView));
            Resources.RegisterClass("Roads", typeof(RoadChunkView));
            Resources.RegisterClass("Pickups", touched, typeof(PickupView));
            Resources.RegisterClass("Obstacles", touched, typeof(ObstacleView));
            Resources.RegisterClass("Projectiles", touched, typeof(BulletView));
        }

        /// <summary>The radio's stations: each one's name and its tracks' names, artists and Fabric events.</summary>
        static readonly (string Name, (string Name, string Artist, string Event)[] Tracks)[] RadioStations =
        {
            ("Night Drive", new[] { ("Neon Mile", "The Overtakers", "Music_NightDrive_1"), ("Red Line", "The Overtakers", "Music_NightDrive_2") }),
            ("Open Road", new[] { ("Dust Trail", "Gravel Kings", "Music_OpenRoad_1"), ("Last Exit", "Gravel Kings", "Music_OpenRoad_2") }),
        };

        /// <summary>A blank part of a prefab (made in a registered class's setup, an asset as the prefab is): a child object.</summary>
        static GameObject Child(GameObject prefab, string name)
        {
            var child = new GameObject(name);
            // With worldPositionStays false, the child keeps its local position, rotation and
            // scale as made.
            child.transform.SetParent(prefab.transform, false);
            return child;
        }

        /// <summary>Sets a prefab component's serialized field (private ones too) to what the prefab holds.</summary>
        static void Carry(Component prefab, string field, object value)
        {
            // GetField returns null for a name the type lacks, and SetValue then throws. The field
            // must match the declared name exactly, case included.
            prefab.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefab, value);
        }

        /// <summary>
        /// The terms and name dialogs wait for taps and typing on a screen this device lacks: their questions go to the
        /// console (this device's only input) and the answers press their buttons. Terms: y presses Agree, anything
        /// else No (the game quits). Name: typed into the name field, then Confirm. No answer left: the run ends.
        /// </summary>
        static Action AnswerFrom(System.IO.TextReader answers)
        {
            return () =>
            {
                // Looked up on every frame; nothing happens until one of the two dialogs is open.
                var terms = UnityEngine.Object.FindObjectOfType<StartupTermsAndConditionsDialog>();
                var name = UnityEngine.Object.FindObjectOfType<NameChangeDialog>();
                // Only an open dialog that is not mid-transition gets answered, so one question is
                // not asked twice while the dialog closes.
                if (Waiting(terms))
                {
                    string answer = Ask("Do you accept the terms and conditions? [y/N] ", answers);
                    // Any answer starting with y or Y agrees (y, yes, Yes). An empty line or the
                    // end of input disagrees, and the game quits.
                    if (answer != null && answer.StartsWith("y", StringComparison.OrdinalIgnoreCase))
                        terms.HandleAgree();
                    else
                        terms.HandleNo();
                }
                else if (Waiting(name))
                {
                    string answer = Ask("Your name: ", answers);
                    // End of input leaves no name to give, so the game quits rather than waiting.
                    if (answer == null)
                        Application.Quit();
                    else
                    {
                        name.NameField.text = answer;
                        name.Confirm();
                    }
                }
            };
        }

        static bool Waiting(BaseDialog dialog)
        {
            return dialog != null && !dialog.IsClosed && !dialog.IsTransitioning;
        }

        static string Ask(string question, System.IO.TextReader answers)
        {
            Console.Write(question);
            // The read blocks and can't see stop. While asking, Ctrl+C is therefore let through
            // and ends the process at once.
            asking = true;
            string answer = answers.ReadLine();
            asking = false;
            // When answers come from a file or pipe nothing echoes them, so the answer is written
            // after the question. Typed answers are already on screen.
            if (answers != Console.In || Console.IsInputRedirected)
                Console.WriteLine(answer ?? "(no answer)");
            // Trimmed so a trailing space or carriage return doesn't reach the name field.
            return answer == null ? null : answer.Trim();
        }

        /// <summary>
        /// The main menu (the dialog App adds from UIPrefabs/MainMenu, a blank placeholder named after its path) is the
        /// current dialog, the splash is gone and the profile is logged in to the server.
        /// </summary>
        public static bool ReachedMainMenu()
        {
            var app = App.Instance;
            var dialog = app != null && app.RootUI != null ? app.RootUI.Dialogs.CurrentDialog : null;
            // StartsWith, so a name carrying a suffix after MainMenu, such as the (Clone) Unity
            // adds to instantiated copies, still matches.
            return dialog != null && dialog.name.StartsWith("MainMenu") && app.SplashScreen == null
                && app.Network != null && app.Network.HaveDoneInitialSync && !string.IsNullOrEmpty(app.Profile.ServerClide);
        }
    }
}
